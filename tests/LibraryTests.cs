/*
 * xUnit tests for the Takuzu library. They cover reading and writing grid text, the validators and
 * their errors, the solvers at each level, and the generator. Each test builds its grid from text
 * and checks the result through ToString or through validator and solver results.
 */
using System;
using System.Linq;
using MELVINIX.Takuzu.Algorithms;
using MELVINIX.Takuzu.Model;
using MELVINIX.Takuzu.Model.Validators;
using Xunit;

namespace Takuzu.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// A 6x6 puzzle that the complete solver fills only when it is allowed Level.Three;
		/// Level3Solution is the grid it produces.
		/// </summary>
		private const string Level3Puzzle   = "....1..1.1..1....1..00.0.......0.0..";
		private const string Level3Solution = "010110010101101001110010001101101010";

		// L1 Grid text
		[Fact]
		public void GridText_ReadsAndWritesBack()
		{
			var grid = new Grid("O1.I x0..1\n.... ....");

			Assert.Equal(4, grid.Size);
			Assert.True(grid[0, 0].IsLocked);
			Assert.False(grid[0, 1].IsLocked);
			Assert.Equal(Digit.One, grid[1, 3].Digit);
			// With arguments (false, true) the text is compact and keeps the O/I marks for locked
			// cells. Row 1 "0..1" puts Digit.One at column 3.
			Assert.Equal("O1.I0..1........", grid.ToString(false, true));
			// With arguments (true, false) the cells are spaced, rows are joined with newlines,
			// and locked digits print as plain 0 and 1.
			Assert.Equal(string.Join(Environment.NewLine, "0 1 . 1", "0 . . 1", ". . . .", ". . . ."), grid.ToString(true, false));
			// A line of given cells only is complete.
			Assert.Equal(100, new Grid("OIIO............").Rows[0].GetCompletionPercentage());
		}

		[Theory]
		[InlineData("00000")]
		[InlineData("000000000")]
		[InlineData("")]
		public void GridText_RefusesCountsThatAreNotAnEvenSquare(string text)
		{
			// Five cells is not a square, nine is a 3x3 grid with an odd side, and the empty
			// string gives size 0.
			Assert.Throws<ArgumentException>(() => new Grid(text));
		}

		[Theory]
		[InlineData(2)]
		[InlineData(5)]
		public void GridSize_RefusesUnderFourOrOdd(int size)
		{
			// Size 2 is under four and size 5 is odd, so both are refused.
			Assert.ThrowsAny<ArgumentException>(() => new Grid(size));
		}

		// L2 Validation
		[Fact]
		public void Validation_ListsTheBrokenRulesOfRowsAndColumns()
		{
			var validator = new CompleteValidator();
			Assert.True(validator.Validate(new Grid("0110100111000011")));

			// Rows are 0001, 1100, 1100, 0011. Row 0 has three zeros, column 2 reads 0,0,0,1, rows
			// 1 and 2 match, and columns 0 and 1 both read 0,1,1,0.
			var grid = new Grid("0001110011000011");
			Assert.False(validator.Validate(grid));
			Assert.False(validator.Validate(grid.Rows[0]));
			Assert.True(validator.Validate(grid.Rows[3]));

			// Errors are only collected once GenerateErrors is set, so validating again now fills
			// the list.
			validator.GenerateErrors = true;
			Assert.False(validator.Validate(grid));
			// The errors come grouped by rule: counts first, then runs, then identical lines.
			Assert.Equal(new[]
			{
				"count Row 0", "count Column 2",
				"run Row 0 at 0 x3", "run Column 2 at 0 x3",
				"same Row 1,2", "same Column 0,1"
			}, validator.Errors.Select(Describe));
		}

		// Each grid breaks one rule only (the identical rows differ in their locks only).
		[Theory]
		[InlineData("0010", 4, 0)]
		[InlineData("0001..", 6, 1)]
		[InlineData("OIOI0101", 4, 2)]
		public void Validation_EachValidatorChecksItsOwnRule(string text, int size, int broken)
		{
			// Padding with '.' fills out the grid, for example "0010" becomes a 16-cell 4x4 grid.
			var grid = new Grid(text.PadRight(size * size, '.'));
			var validators = new Validator[] { new DigitCountValidator(), new DigitSequenceValidator(), new IdenticalLinesValidator() };

			for (int i = 0; i < validators.Length; i++)
			{
				Assert.Equal(i != broken, validators[i].Validate(grid));
				// GenerateErrors is off here, so the list stays empty even for the validator that
				// fails.
				Assert.Empty(validators[i].Errors);
			}
		}

		// L3 Solving
		[Fact]
		public void Solving_CompleteSolverGoesUpToItsLevel()
		{
			// A Level.Two solver cannot fill this puzzle. LastSolveLevel reports One, the highest
			// level that actually set a digit.
			var solver = new CompleteSolver { Level = Level.Two };
			var grid = new Grid(Level3Puzzle);
			solver.Solve(grid);
			Assert.False(grid.IsFull);
			Assert.Equal(Level.One, solver.LastSolveLevel);

			solver.Level = Level.Three;
			grid = new Grid(Level3Puzzle);
			solver.Solve(grid);
			Assert.Equal(Level3Solution, grid.ToString(false, false));
			Assert.Equal(Level.Three, solver.LastSolveLevel);
		}

		[Theory]
		[InlineData(1, "..1..0..1....01.", "0110100111000011")]
		[InlineData(2, "0....0..............................", "01..10..............................")]
		[InlineData(3, "01011010011010..", "0101101001101001")]
		public void Solving_EachLevelSolverOnAGrid(int level, string puzzle, string expected)
		{
			var grid = new Grid(puzzle);
			CreateSolver(level).Solve(grid);
			Assert.Equal(expected, grid.ToString(false, false));
		}

		[Theory]
		[InlineData(1, "00.1..", "001101")]
		[InlineData(2, "0....0", "01..10")]
		public void Solving_Level1AndLevel2OnALine(int level, string line, string expected)
		{
			// Only row 0 is passed to the solver, so the padded rows below it must stay empty.
			var grid = new Grid(line.PadRight(36, '.'));
			CreateSolver(level).Solve(grid.Rows[0]);
			Assert.Equal(expected.PadRight(36, '.'), grid.ToString(false, false));
		}

		[Fact]
		public void NullArgumentsAreRefused()
		{
			for (int level = 0; level <= 3; level++)
			{
				// Every solver, including the complete one, names the parameter cellCollection.
				var e = Assert.Throws<ArgumentNullException>(() => CreateSolver(level).Solve(null));
				Assert.Equal("cellCollection", e.ParamName);
			}
			Assert.Throws<ArgumentNullException>(() => new CompleteValidator().Validate((IGrid)null));
			Assert.Throws<ArgumentNullException>(() => new CompleteValidator().Validate((ILine)null));
			Assert.Throws<ArgumentNullException>(() => new Grid((string)null));
		}

		// L4 Generation
		[Theory]
		[InlineData(4, Level.One)]
		[InlineData(6, Level.One)]
		[InlineData(6, Level.Two)]
		[InlineData(6, Level.Three)]
		[InlineData(8, Level.One)]
		[InlineData(8, Level.Two)]
		[InlineData(8, Level.Three)]
		[InlineData(12, Level.One)]
		[InlineData(12, Level.Two)]
		[InlineData(12, Level.Three)]
		public void Generation_GivesAPuzzleNeedingExactlyItsLevel(int size, Level level)
		{
			GeneratorResult result = new Generator().Generate(size, level);
			string solution = result.Solution.ToString(false, false);
			Assert.True(result.Solution.IsFull);
			Assert.True(new CompleteValidator().Validate(result.Solution));

			string puzzle = result.Puzzle.ToString(false, false);
			// For a puzzle of level N, a solver capped at N-1 must leave it unfinished.
			if (level != Level.One)
			{
				var lower = new Grid(puzzle);
				new CompleteSolver { Level = level - 1 }.Solve(lower);
				Assert.False(lower.IsFull);
			}

			var grid = new Grid(puzzle);
			var solver = new CompleteSolver { Level = level };
			solver.Solve(grid);
			Assert.Equal(solution, grid.ToString(false, false));
			// The capped solver reproduces the generated solution, and the highest level it used
			// equals the requested one.
			Assert.Equal(level, solver.LastSolveLevel);
		}

		[Fact]
		public void Generation_FullGridIsFullAndValid()
		{
			IGrid grid = new Generator().GenerateFullGrid(12);
			Assert.True(grid.IsFull);
			Assert.True(new CompleteValidator().Validate(grid));
		}

		private static Solver CreateSolver(int level)
		{
			// Index 0 is the complete solver, and indices 1 to 3 are the single-level solvers.
			return new Solver[] { new CompleteSolver(), new Level1Solver(), new Level2Solver(), new Level3Solver() }[level];
		}

		private static string Describe(Error error)
		{
			// Reduces each error to a short text so the expected list can be compared as strings.
			return error switch
			{
				DigitCountError e => $"count {e.LineType} {e.LineIndex}",
				DigitSequenceError e => $"run {e.LineType} {e.LineIndex} at {e.SequenceIndex} x{e.SequenceLength}",
				IdenticalLinesError e => $"same {e.LineType} {string.Join(",", e.LineIndices)}",
				_ => error.ToString()
			};
		}
	}
}
