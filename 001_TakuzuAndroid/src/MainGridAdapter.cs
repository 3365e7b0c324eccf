/*
 * Supplies the views for a grid of saved Takuzu games, plus one extra tile at the end that shows
 * how many more games remain or that games are unlimited. GetView inflates a new GameInList layout
 * for each position. Positions inside the list get a level label, a completion bar and a small
 * preview; the last position takes the other branch. The preview is built on a worker thread by
 * stacking a blank grid under a coloured grid of the game's cells, then attached on the UI thread.
 * Game holds one generated puzzle together with the grid being played.
 */
using System.Collections.Generic;
using MELVINIX.Takuzu.Model;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Java.Lang;
using IGrid = MELVINIX.Takuzu.Model.IGrid;
using Thread = System.Threading.Thread;



namespace Takuzu.Android
{
	/// <summary>
	/// The context must be an Activity for inflation and UI-thread posting, and a MainActivity for
	/// the extra tile's save data.
	/// </summary>
	class MainGridAdapter : BaseAdapter {
		Context context;
		List<Game> _listGame;
		/// <summary>
		/// Loaded once from assets in the constructor and applied to every label GetView styles.
		/// </summary>
		Typeface tf;

		public MainGridAdapter(Context c, List<Game> list)
		{
			context = c;
			_listGame = list;
		    tf = Typeface.CreateFromAsset(context.Assets, "Fonts/FredokaOne-Regular.ttf");
		}

		public List<Game> ListGame
		{
			get { return _listGame; }
			// A null value is stored as an empty list, so Count and GetItem never dereference null
			// and the extra tile becomes the only item.
			set
			{
				if (value == null)
				    _listGame = new List<Game>();
				else
				{
				    _listGame = value;
				}
			}
		}

		public override int Count
		{
            // One more than the number of games, so the last position is the extra tile; an empty
            // list gives a Count of 1.
            get { return _listGame.Count + 1; }
		}

	    public override Object GetItem (int position)
	    {
	        // Any position at or past the end of the list yields null, which GetView treats as the
	        // extra tile.
	        return _listGame.Count > position ? _listGame[position] : null;
	    }

	    public override long GetItemId (int position)
	    {
	        return position;
	    }

	    // create a new view for each item referenced by the Adapter
	    public override View GetView (int position, View convertView, ViewGroup parent) {
	        // The cast to Activity supplies the layout inflater; attachToRoot is false because the
	        // GridView adds the returned view itself.
	        View gridViewAndroid = ((Activity) context).LayoutInflater.Inflate(Resource.Layout.GameInList, parent, false);
            Game game = (Game)GetItem(position);
	        if (game != null) // the game preview
	        {
	            // Level is shifted to start at 1, so a Level value of 0 gives lvl 1, which both
	            // the label and the drawable names use.
	            int lvl = (int) game.GeneratedGame.Level + 1;
                var gamePreviewContainer = gridViewAndroid.FindViewById<RelativeLayout>(Resource.Id.GamePreviewContainer);
	            gamePreviewContainer.SetGravity(GravityFlags.Center);
                // Building the two previews creates one view per cell, so it runs on a worker
                // thread, and adding them to the container is posted back with RunOnUiThread
                // because views may only be changed on the UI thread.
                Thread t = new Thread(() =>
                {
                    var gameEmptyPreview = creatGameEmptyGridView(game.CurentGame);
                    var gamePreview = creatGameGridView(game.CurentGame, lvl);
                    ((Activity)context).RunOnUiThread(() =>
                        {
                            // The blank grid is added first, so the coloured grid added second
                            // draws over it and its imageless cells show the blank cells beneath.
                            gamePreviewContainer.AddView(gameEmptyPreview);
                            gamePreviewContainer.AddView(gamePreview);
                        });
                });
                t.Start();

	            // the infomration block
                var level = gridViewAndroid.FindViewById<TextView>(Resource.Id.GameInfo);
	            level.SetTypeface(tf, TypefaceStyle.Normal);
	            level.SetTextColor(context.Resources.GetColor(Resource.Color.FontOrange));
                // The Level resource becomes the format text with " - " and the board size
                // appended (size 8 adds " - 8x8"), and lvl is the argument for its placeholder.
                level.Text = string.Format(context.GetString(Resource.String.Level) + " - " + game.GeneratedGame.Puzzle.Size + "x" + game.GeneratedGame.Puzzle.Size , lvl);

                // the progress block
	            int progress = game.CurentGame.GetCompletionPercentage();
                var percentage = gridViewAndroid.FindViewById<TextView>(Resource.Id.GameProgress);
	            percentage.SetTypeface(tf, TypefaceStyle.Normal);
	            percentage.SetTextColor(context.Resources.GetColor(Resource.Color.FontGray));
                percentage.Text = string.Format(context.GetString(Resource.String.GameComplete), progress);

                var progressBar = gridViewAndroid.FindViewById<ProgressBar>(Resource.Id.GameProgressBar);
                // The same completion value drives both the percentage text and the bar position.
                progressBar.Progress = progress;
	        }
	        else
	        {
                // For the extra tile, the progress bar and level label are hidden, and the block
                // container is shown with the share prompt.
                gridViewAndroid.FindViewById<ProgressBar>(Resource.Id.GameProgressBar).Visibility = ViewStates.Invisible;

                var gameBlockNotAvailable = gridViewAndroid.FindViewById<TextView>(Resource.Id.GameBlockNotAvailable);
	            gameBlockNotAvailable.SetTypeface(tf, TypefaceStyle.Normal);
	            gameBlockNotAvailable.SetTextColor(context.Resources.GetColor(Resource.Color.FontBlackLight));
                gameBlockNotAvailable.Text = context.Resources.GetString(Resource.String.ShareToGetKey);
	            gameBlockNotAvailable.TextSize = 18f;

                var detailContainer = gridViewAndroid.FindViewById<RelativeLayout>(Resource.Id.GameBlockContainer);
                detailContainer.Visibility = ViewStates.Visible;

	            var gameBlockDetailCount = gridViewAndroid.FindViewById<TextView>(Resource.Id.GameProgress);
	            var gameInfo = gridViewAndroid.FindViewById<TextView>(Resource.Id.GameInfo);
	            gameInfo.Visibility = ViewStates.Invisible;

	            // Without the unlimited flag, the number of games left is formatted into
	            // DetailGameBlock; otherwise the fixed UnlimitedGame text is shown.
	            if (!((MainActivity) context).saveManager.getUnlimited())
	            {
	                gameBlockDetailCount.Text = string.Format(context.GetString(Resource.String.DetailGameBlock),
	                    ((MainActivity) context).saveManager.getNBGameLeft().ToString());
	            }
	            else
	            {
	                gameBlockDetailCount.Text = context.GetString(Resource.String.UnlimitedGame);
	            }

	            gameBlockDetailCount.SetTypeface(tf, TypefaceStyle.Normal);
	            gameBlockDetailCount.SetTextColor(context.Resources.GetColor(Resource.Color.FontOrange));
                // Texts longer than 21 characters drop to 12sp so they fit the tile; shorter ones
                // use 14sp.
                if (gameBlockDetailCount.Text.Length > 21)
                {
                    gameBlockDetailCount.TextSize = 12f;
                }
                else
                {
                    gameBlockDetailCount.TextSize = 14f;
                }
	        }
	        return gridViewAndroid;
	    }

        // create an empty preview grid
        View creatGameEmptyGridView(IGrid grid)
        {
            // Builds a size-by-size grid of LevelEmpty images in a 140 dp box, used as the
            // backdrop of a preview.
            float scale = context.Resources.DisplayMetrics.Density;
            // 140 dp is converted to pixels by the screen density, so density 2.0 gives 280 px.
            // Each cell is innerGridSize/size, so an 8x8 grid gets 35 px cells, and any remainder
            // of the division is dropped.
            int innerGridSize  = (int)(140 * scale);
            LinearLayout mainTable = new LinearLayout(context);
            // -2 is WRAP_CONTENT for width and height, so the table and its rows size to their
            // cells.
            FrameLayout.LayoutParams mainTableParam = new FrameLayout.LayoutParams(-2, -2);
            mainTable.LayoutParameters=mainTableParam;
            mainTable.Orientation = Orientation.Vertical;
            mainTable.SetGravity(GravityFlags.Center);
            // One vertical LinearLayout holds size horizontal rows, each with size cells.
            int size = grid.Size;
            for (int y = 0; y < size; y++)
            {
                LinearLayout horizontalPart = new LinearLayout(context);
                FrameLayout.LayoutParams horizontalPartParam = new FrameLayout.LayoutParams(-2, -2);
                horizontalPart.LayoutParameters = horizontalPartParam;
                horizontalPart.Orientation = Orientation.Horizontal;
                for (int x = 0; x < size; x++)
                {
                    ImageView cellView = new ImageView(context);
                    FrameLayout.LayoutParams cellViewParam = new FrameLayout.LayoutParams(innerGridSize/size, innerGridSize/size);
                    cellView.LayoutParameters=cellViewParam;
                    cellView.SetImageResource(Resource.Drawable.LevelEmpty);
                    horizontalPart.AddView(cellView);
                }
                mainTable.AddView(horizontalPart);
            }
            return mainTable;
        }

        // create a preview for each game with the good color for each cell
        View creatGameGridView(IGrid grid, int level)
        {
            // Uses the same box and cell sizes as the empty grid so the two stacked previews line
            // up; cells with Digit.None get no image.
            float scale = context.Resources.DisplayMetrics.Density;
            int innerGridSize  = (int)(140 * scale); 
            LinearLayout mainTable = new LinearLayout(context);
            FrameLayout.LayoutParams mainTableParam = new FrameLayout.LayoutParams(-2, -2);
            mainTable.LayoutParameters=mainTableParam;
            mainTable.Orientation = Orientation.Vertical;
            mainTable.SetGravity(GravityFlags.Center);
            int size = grid.Size;
            for (int y = 0; y < size; y++)
            {
                LinearLayout horizontalPart = new LinearLayout(context);
                FrameLayout.LayoutParams horizontalPartParam = new FrameLayout.LayoutParams(-2, -2);
                horizontalPart.LayoutParameters = horizontalPartParam;
                horizontalPart.Orientation = Orientation.Horizontal;
                for (int x = 0; x < size; x++)
                {
                    // Cells are read row-major at index y*size+x, so row 2, column 3 of a 6x6 grid
                    // is index 15.
                    ICell currentCell = grid[y*size + x];
                    ImageView cellView = new ImageView(context);
                    FrameLayout.LayoutParams cellViewParam = new FrameLayout.LayoutParams(innerGridSize/size, innerGridSize/size);
                    cellView.LayoutParameters=cellViewParam;
                    if (currentCell.Digit != MELVINIX.Takuzu.Model.Digit.None)
                    {
                        if (currentCell.IsLocked)
                        {

                            // The drawable is found by reflection on a Resource.Drawable field
                            // named "Level" + level + "Cell" + the digit's enum name, plus
                            // "Locked" for fixed cells. A drawable must therefore exist for every
                            // level, digit and lock combination a grid can hold.
                            cellView.SetImageResource(
                                (int) typeof (Resource.Drawable).GetField(
                                    "Level" + level + "Cell" + currentCell.Digit + "Locked").GetValue(null));
                        }
                        else
                        {
                            cellView.SetImageResource(
                                (int)typeof(Resource.Drawable).GetField(
                                    "Level" + level + "Cell" + currentCell.Digit).GetValue(null));
                        }
                    }
                    horizontalPart.AddView(cellView);
                }
                mainTable.AddView(horizontalPart);
            }
            return mainTable;
        }
	}

    /// <summary>
    /// Class to store a takuzu game
    /// </summary>
    public class Game:Java.Lang.Object
    {
        /// <summary>
        /// The generated puzzle; its Level and Puzzle.Size feed the list label.
        /// </summary>
        public MELVINIX.Takuzu.Algorithms.GeneratorResult GeneratedGame;
        /// <summary>
        /// The grid being played, created in the constructor as a new Grid parsed from the puzzle's
        /// string form, so moves change this grid rather than GeneratedGame.Puzzle.
        /// </summary>
        public MELVINIX.Takuzu.Model.Grid CurentGame;
        public View background;
        public View grid;
        public int Time=0;

        public Game (MELVINIX.Takuzu.Algorithms.GeneratorResult Gen)
        {
            GeneratedGame = Gen;
            CurentGame = new MELVINIX.Takuzu.Model.Grid(Gen.Puzzle.ToString());
        }

        /// <summary>
        /// Leaves GeneratedGame and CurentGame null; GetView reads both, so they must be set before
        /// such a Game is listed.
        /// </summary>
        public Game()
        {
        }
    }
}
