/*
 * Runs one Takuzu puzzle on screen: it builds a stack of layered grids inside the preview
 * container, turns taps on unlocked cells into digit changes, and checks the board one second
 * after the last change. Taps, undo and redo all cancel any pending check, start a new one-second
 * timer and clear the red and green error marks, so checks run off the UI thread and post their
 * results back. A full board with no errors ends the game. That triggers the optional
 * achievements, removes the game from the activity's list and plays a staggered dissolve of every
 * cell before the fragment pops itself. The resolve dialog instead copies the stored solution into
 * unlocked cells and leaves the board disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MELVINIX.Takuzu.Model.Validators;

using MELVINIX.Takuzu.Model;

using Drawable = Android.Graphics.Drawables.Drawable;
using ColorDrawable = Android.Graphics.Drawables.ColorDrawable;
using Android.Graphics.Drawables;
using Android.Views.Animations;

using Android.Util;




namespace Takuzu.Android
{
	public class GameFragment : Fragment
	{
		/// <summary>
		/// One validator is shared by every instance of this fragment; OnActivityCreated switches
		/// on error generation so that Errors is filled after each Validate call.
		/// </summary>
		private static Validator validator = new CompleteValidator ();
		public Game currentGame;
		public int screenWidth;
		public int screenHeight;
		/// <summary>
		/// Playable cell views in row-major order, so the view for row i and column j sits at i *
		/// size + j, the same index the grid indexer uses; undo, redo and resolve rely on this.
		/// </summary>
		List<ImageView> listImg = new List<ImageView> ();

		public View view;
		LinearLayout result;
		LinearLayout resultGameGrid;
		public bool gameFinished = false;
		/// <summary>
		/// Check timer for the latest edit; each edit disables the previous one before making a new
		/// one, so only a check whose timer was not replaced runs.
		/// </summary>
		System.Timers.Timer aTimer;

		/// <summary>
		/// Written by the check on the timer thread and read afterwards by the UI-thread callback
		/// it posts.
		/// </summary>
		bool full;
		List<Error> errorList;
		/// <summary>
		/// Per-cell error backgrounds indexed [row, column], filled by creatGameEmptyGridView and
		/// used to mark cells in a digit sequence error.
		/// </summary>
		ImageView [,] errorImageViewGrid;
		List<ImageView> errorImageViewLine = new List<ImageView>();
		List<ImageView> errorImageViewColumn = new List<ImageView> ();
		/// <summary>
		/// Every view given an error image or pulse since the last cancel, so cancelErrorAnimation
		/// can reset exactly those.
		/// </summary>
		List<ImageView> animatedViewList = new List<ImageView>();
		RelativeLayout gamePreviewContainer;


		UndoManager undoManager ;
		Takuzu.Android.Timer myTimer ;
		/// <summary>
		/// Set when the player accepts the resolve dialog; it keeps finishGame from sending
		/// achievements or scores.
		/// </summary>
		bool usedResolve = false;
		Button resolveButton;
		Button clearButton;
		Button redoButton;
		Button undoButton;
		bool isPortrait;
		

		public GameFragment ()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			isPortrait = Arguments.GetBoolean("portrait");
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{	
			if (isPortrait)
			{
				view = inflater.Inflate (Resource.Layout.Game, container, false);
			}
			else 
			{
				view = inflater.Inflate (Resource.Layout.GameLandscape, container, false);
			}
			return view;
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			Bundle args = Arguments;
			if (args == null)
				return;

			// Density turns a density-independent size into pixels: at density 2.0 the 80-unit
			// title border becomes 160 pixels of height that the grid may not use.
			float r = Activity.Resources.DisplayMetrics.Density;
			int titleBorderPixel = (int)(80 * r);

			screenWidth = Activity.Resources.DisplayMetrics.WidthPixels - 40;
			screenHeight = Activity.Resources.DisplayMetrics.HeightPixels - titleBorderPixel;

			int position = args.GetInt ("position");
			currentGame = ((MainActivity)Activity).ListGame [args.GetInt ("position")];
			// The level enum starts at zero, so it is shifted by one for the title and the
			// drawable names that begin with "Level".
			int level = (int)currentGame.GeneratedGame.Level + 1;
			((MainActivity)Activity).titleNavBar.Text = string.Format ("{0} " + level + " - " + currentGame.CurentGame.Size + "x" + currentGame.CurentGame.Size, Resources.GetString (Resource.String.level));

			((MainActivity)Activity).backButton.Visibility = ViewStates.Visible;
			((MainActivity)Activity).buyButton.Visibility = ViewStates.Invisible;

			gamePreviewContainer = view.FindViewById<RelativeLayout>(Resource.Id.gamePreview);

			validator.GenerateErrors = true;



			setTimer ();

			clearButton = view.FindViewById<Button> (Resource.Id.clearButton);
			// A grid with no digits yet has nothing to clear, so the button starts disabled.
			if (currentGame.CurentGame.GetCompletionPercentage () == 0) {
				clearButton.Enabled = false;
			}
		
			clearButton.Click += delegate {
				creatDialog(Resources.GetString(Resource.String.clearmessageTitle),Resources.GetString(Resource.String.clearmessage), Resources.GetString(Resource.String.replay), () =>
					{
						// Only unlocked cells are reset. The playable grid is then built again
						// from the model and added last, so it stays on top of the background and
						// error bars that remain in place.
						currentGame.CurentGame.ClearUnlockedCells();
						
						gamePreviewContainer.RemoveView(resultGameGrid);
						
						gamePreviewContainer.AddView(creatGameGridView(currentGame.CurentGame, level));
						
						clearButton.Enabled = false;
						// Moves recorded before the clear would point to digits that no longer
						// exist, so the undo history is emptied.
						undoManager.clearAll();

						cancelErrorAnimation();
					});
			};

			resolveButton = view.FindViewById<Button> (Resource.Id.resolveButton);
			resolveButton.Click += (sender, e) => {
				creatDialog(Resources.GetString(Resource.String.provideTitle),Resources.GetString(Resource.String.sresolvemessage),Resources.GetString(Resource.String.resolved),() => {
							((MainActivity)Activity).optionButton.Enabled = false;
							if (((MainActivity)Activity).saveManager.getOptionSound()) {
								((MainActivity)Activity).sounds.PlaySound (Resource.Raw.Release);
							}

							// The clock stops before the solution is shown, and usedResolve later
							// blocks achievements for this game.
							myTimer.stopTimer ();
							usedResolve = true;
							resolveGrid ();
						});
			};
				
			redoButton = view.FindViewById<Button>(Resource.Id.redoButton);
			redoButton.Enabled = false ;

			undoButton = view.FindViewById<Button>(Resource.Id.undoButton);
			undoButton.Enabled = false ;

			// The manager is given both buttons, so it can change their enabled state while moves
			// are added and walked back and forth.
			undoManager = new UndoManager(redoButton,undoButton) ;
			redoButton.Click += (sender, e) => {

				cancelErrorAnimation();

				ItemDoUndo currentValueAndPosition = undoManager.clickDo();

				// The returned item stores x as the column and y as the row, so the flat index is
				// y * size + x, matching listImg.
				ICell currentCell = currentGame.CurentGame[currentValueAndPosition.y * currentGame.CurentGame.Size + currentValueAndPosition.x];
				ImageView currentImageView = (ImageView) listImg[currentValueAndPosition.y * currentGame.CurentGame.Size + currentValueAndPosition.x];

				// Redo writes back the stored digit, which is the value the cell held right after
				// the original tap.
				currentCell.Digit = currentValueAndPosition.digit;

				if ( currentCell.Digit  != Digit.None)
				{
					// The drawable is looked up by name through reflection, for example
					// "Level2CellOne", so a level or digit with no matching drawable field fails
					// here.
					currentImageView.SetImageResource((int)typeof (Resource.Drawable).GetField ("Level" + ((int)currentGame.GeneratedGame.Level + 1) + "Cell" + currentCell.Digit).GetValue (null));
				}
				else
				{
					currentImageView.SetImageDrawable(null);
				}

				if (aTimer != null) {
					aTimer.Enabled = false;
				}
			
				// The one-second delay starts again after each change, so quick edits lead to one
				// check after the last of them.
				aTimer = new System.Timers.Timer(1000);
				aTimer.Elapsed += validateModification;
				aTimer.Enabled = true;
			};

			undoButton.Click += (sender, e) => {

				cancelErrorAnimation();

				ItemDoUndo currentValueAndPosition = undoManager.clickUndo();

				ICell currentCell = currentGame.CurentGame[currentValueAndPosition.y * currentGame.CurentGame.Size + currentValueAndPosition.x];
				ImageView currentImageView = (ImageView) listImg[currentValueAndPosition.y * currentGame.CurentGame.Size + currentValueAndPosition.x];

				// The stored digit is the value after the tap, and taps move forward with GetNext,
				// so undo steps back once with GetPrevious to restore the earlier value.
				currentCell.Digit = currentValueAndPosition.digit.GetPrevious();

				if ( currentCell.Digit  != Digit.None)
				{
					currentImageView.SetImageResource((int)typeof (Resource.Drawable).GetField ("Level" + ((int)currentGame.GeneratedGame.Level + 1) + "Cell" + currentCell.Digit).GetValue (null));
				}
				else
				{
					currentImageView.SetImageDrawable(null);
				}

				if (aTimer != null) {
					aTimer.Enabled = false;
				}

				aTimer = new System.Timers.Timer(1000);
				aTimer.Elapsed += validateModification;
				aTimer.Enabled = true;

			};



			// Children added later to the RelativeLayout draw over earlier ones: cell backgrounds
			// first, then row bars, then column bars, and the tappable grid last so it receives
			// the taps.
			View gameEmptyGrid = creatGameEmptyGridView (currentGame.CurentGame);
			View errorViewColumn = creatErrorViewLine(false);
			View errorViewLine = creatErrorViewLine(true);
			View gameGrid = creatGameGridView (currentGame.CurentGame, level);


			gamePreviewContainer.AddView (gameEmptyGrid);
			gamePreviewContainer.AddView (errorViewLine);
			gamePreviewContainer.AddView (errorViewColumn);
			gamePreviewContainer.AddView (gameGrid);


		}

		/// <summary>
		/// Builds one layer of error bars. For rows it stacks size equal-weight slots vertically,
		/// each with a horizontal bar centred in it; for columns it places the slots side by side
		/// with vertical bars.
		/// </summary>
		View creatErrorViewLine(bool isLine){

			int size = currentGame.CurentGame.Size;
			// The view is made again when the game shows again, so the old bars are dropped.
			(isLine ? errorImageViewLine : errorImageViewColumn).Clear ();
			// Bar thickness is a fifth of a cell: with a screen width of 680 and size 8 a cell is
			// 85 pixels and a bar is 17.
			int viewSize = screenWidth / size;


			if (!((MainActivity)Activity).isPortrait) {
				viewSize = screenHeight / size;
			}


			// This local shadows the resultGameGrid field, so building error bars leaves the
			// playable grid that Clear removes unchanged.
			LinearLayout resultGameGrid = new LinearLayout (Activity);
			LinearLayout.LayoutParams resultParams;

			if (isPortrait) {
				resultParams = new  LinearLayout.LayoutParams (screenWidth, screenWidth,size);

			}
			else {
				resultParams = new  LinearLayout.LayoutParams (screenHeight, screenHeight,size);
			}

			resultGameGrid.LayoutParameters = resultParams;

			if (isLine) {
				resultGameGrid.Orientation = Orientation.Vertical;
			}
			else{
				resultGameGrid.Orientation = Orientation.Horizontal;
			}

			for (int i = 0; i < size ; i++) {

				RelativeLayout result = new RelativeLayout (Activity);
				LinearLayout.LayoutParams relativeParams = new LinearLayout.LayoutParams(-1, -1);
				relativeParams.Weight = 1;

				result.LayoutParameters = relativeParams;

				ImageView imgViewError = new ImageView (Activity);

				RelativeLayout.LayoutParams layoutParams;

				if (isLine) {
					// A -1 dimension fills the slot, so a row bar spans the full width and a
					// column bar the full height.
					layoutParams = new RelativeLayout.LayoutParams(-1, viewSize/5);
				}else {
					layoutParams = new RelativeLayout.LayoutParams (viewSize/5, -1);
				}

				layoutParams.AddRule (LayoutRules.CenterInParent);
				imgViewError.LayoutParameters = layoutParams;


				if (isLine) {
					errorImageViewLine.Add (imgViewError);
				} else {
					errorImageViewColumn.Add (imgViewError);
				}


				result.AddView (imgViewError);

				resultGameGrid.AddView (result);
			}

			return resultGameGrid;

		}

		/// <summary>
		/// Builds the bottom layer: one square background view per cell, the same size as the
		/// playable cells so the two grids line up. Each view is kept in errorImageViewGrid for
		/// marking sequence errors.
		/// </summary>
		View creatGameEmptyGridView (IGrid grid)
		{

			result = new LinearLayout (Activity);
			FrameLayout.LayoutParams resultParams = new FrameLayout.LayoutParams (-2,-2);

			result.LayoutParameters = resultParams;
			result.Orientation = Orientation.Vertical;

			result.SetGravity (GravityFlags.Center);

			int size = grid.Size;
			// Cells are square: in portrait the width is split into size parts, otherwise the
			// height is used, as in the other layer builders.
			int viewSize = screenWidth / size;

			if (!((MainActivity)Activity).isPortrait) {
				viewSize = screenHeight / size;
			}

			errorImageViewGrid = new ImageView [size, size];
		

			for (int i = 0; i < size; i++) {
				LinearLayout resultRow = new LinearLayout (Activity);
				FrameLayout.LayoutParams resultRowParams = new FrameLayout.LayoutParams (-2,-2);

				resultRow.LayoutParameters = resultRowParams;
				resultRow.Orientation = Orientation.Horizontal;

				for (int j=0; j < size; j++){
					ImageView errorView = new ImageView (Activity);

					FrameLayout.LayoutParams errorViewParams = new FrameLayout.LayoutParams (viewSize,viewSize);


					errorView.LayoutParameters = errorViewParams;
					errorView.SetBackgroundResource (Resource.Drawable.BackTakuzu);
					errorImageViewGrid [i, j] = errorView;

					resultRow.AddView (errorView);
				}
				result.AddView (resultRow);
			}

			return result;
		}

		/// <summary>
		/// Builds the top, tappable layer and refills listImg in row-major order. Locked cells get
		/// the "Locked" drawable and no click handler, so only unlocked cells can change.
		/// </summary>
		View creatGameGridView(IGrid grid,int level) {


			listImg.Clear ();
			resultGameGrid = new LinearLayout (Activity);
			FrameLayout.LayoutParams resultParams = new FrameLayout.LayoutParams (-2,-2);

			resultGameGrid.LayoutParameters = resultParams;
			resultGameGrid.Orientation = Orientation.Vertical;

			resultGameGrid.SetGravity (GravityFlags.Center);

			int size = grid.Size;
			int viewSize = screenWidth / size;

			if (!((MainActivity)Activity).isPortrait) {
				viewSize = screenHeight / size;
			}
			 

			for (int i = 0; i < size; i++) {
				LinearLayout resultRow = new LinearLayout (Activity);
				FrameLayout.LayoutParams resultRowParams = new FrameLayout.LayoutParams (-2,-2);

				resultRow.LayoutParameters = resultRowParams;
				resultRow.Orientation = Orientation.Horizontal;

				for (int j=0; j < size; j++){
					// The grid is indexed flat here, row i and column j at i * size + j, the same
					// order in which views are added to listImg.
					ICell cell = grid [i * size + j];

					ImageView buble = new ImageView (Activity);
					FrameLayout.LayoutParams horizontalImageViewParams = new FrameLayout.LayoutParams (viewSize,viewSize);
					horizontalImageViewParams.Gravity = GravityFlags.Center;

					listImg.Add (buble);
					buble.LayoutParameters = horizontalImageViewParams;

					if (cell.Digit != Digit.None) {
						if (cell.IsLocked){
							buble.SetImageResource((int)typeof (Resource.Drawable).GetField ("Level"+level+"Cell" + cell.Digit + "Locked").GetValue (null));
						}else{
							buble.SetImageResource((int)typeof (Resource.Drawable).GetField ("Level"+level+"Cell" + cell.Digit).GetValue (null));
						}
					} 
					if (!cell.IsLocked) {

						// Copies of the loop counters are captured, so each handler keeps its own
						// row and column; ItemDoUndo takes the column first.
						int Crow = i;
						int Ccolumn = j;

						buble.Click += (sender, e) => {
							if (gameFinished)
								return;

							// The clear button is enabled only when the grid holds at least one
							// one and one zero, counted before this tap changes the cell.
							if(currentGame.CurentGame.OneCount != 0 && currentGame.CurentGame.ZeroCount != 0){
								clearButton.Enabled = true;
							}else{
								clearButton.Enabled = false;
							}

							cancelErrorAnimation();

							ICell cellToModify = grid [Crow, Ccolumn];

							// Each tap moves the cell to the next value in the digit cycle, and
							// the new value is recorded for undo before the model is changed.
							Digit digit = cell.Digit.GetNext();
							ItemDoUndo doUndo = new ItemDoUndo(Ccolumn,Crow,digit);

							undoManager.actionAdd(doUndo);

							cell.Digit = digit;

							if ( cell.Digit  != Digit.None)
							{
								if (((MainActivity)Activity).saveManager.getOptionSound()) {
									((MainActivity)Activity).sounds.PlaySound (Resource.Raw.Down);
								}
								Animation pop_in = AnimationUtils.LoadAnimation(Activity, Resource.Animation.pop_drop);
								buble.SetImageResource((int)typeof (Resource.Drawable).GetField ("Level"+level+"Cell" + cell.Digit).GetValue (null));
								buble.StartAnimation(pop_in);
							}
							else
							{
								if (((MainActivity)Activity).saveManager.getOptionSound()) {
									((MainActivity)Activity).sounds.PlaySound (Resource.Raw.Erase);
								}
								buble.SetImageDrawable(null);
							}

							if (aTimer != null) {
								aTimer.Enabled = false;
							}
								
							aTimer = new System.Timers.Timer(1000);
							aTimer.Elapsed += validateModification;
							aTimer.Enabled = true;
						};
					}


					resultRow.AddView (buble);
				}
				resultGameGrid.AddView (resultRow);
			}

			return resultGameGrid;
		}

		/// <summary>
		/// Runs on a timer thread: it stops its own timer so the check runs once, then validates
		/// the model. Only view work is sent to the UI thread.
		/// </summary>
		private void validateModification(Object source, System.Timers.ElapsedEventArgs e){
			((System.Timers.Timer)source).Enabled = false;
			full = currentGame.CurentGame.IsFull;
			validator.Validate (currentGame.CurentGame);
			errorList = validator.Errors.ToList ();

			Activity.RunOnUiThread(() => {

				int count = errorList.Count ();

				// A full board with no errors wins. Any error shows indicators, and a partly
				// filled board with no errors does nothing.
				if( full && count == 0){
					finishGame();
				}
				else if(count != 0 ){
					setErrorIndicator(count);
				}
			});
		}

		/// <summary>
		/// Marks each error unless the error option is off, and plays the error sound once per
		/// error. A digit count error is shown only when its line is full, since a partly filled
		/// line can still balance.
		/// </summary>
		void setErrorIndicator(int count){

			if (!((MainActivity)Activity).saveManager.getOptionError()) {
				return;
			}


			foreach (Error error in errorList) {

				if (((MainActivity)Activity).saveManager.getOptionSound()) {
					((MainActivity)Activity).sounds.PlaySound (Resource.Raw.Error);
				}

				if (error is DigitCountError && rowGameIsFull (error.LineType, ((DigitCountError)error).LineIndex)) {
					List<int> index = new List<int> ();

					index.Add (((DigitCountError)error).LineIndex);

					animateRowError (error.LineType, index);
				} else if (error is DigitSequenceError) {
					animateSequenceDigitError ((DigitSequenceError)error);

				} else if (error is IdenticalLinesError) {
					// Identical-line errors mark every line involved, not just one.
					List<int> index = new List<int> (((IdenticalLinesError)error).LineIndices);

					animateRowError (error.LineType, index);
				}
			}
		}

		void animateSequenceDigitError(DigitSequenceError error){

			int row = error.LineIndex;
			int index = error.SequenceIndex;
			int leghtSequence = error.SequenceLength;
			LineType type = error.LineType;

			for (int i = index; i < (index + leghtSequence) ; i++) {

				if (type == LineType.Row) {
					animateDigitError(errorImageViewGrid[row, i]);
				}
				else{
					animateDigitError(errorImageViewGrid[i, row]);
				}
			}
		}

		void animateDigitError(ImageView view){

			view.SetImageResource (Resource.Drawable.bordGreen);
			Animation pulse = AnimationUtils.LoadAnimation(Activity, Resource.Animation.pulseError);
			view.StartAnimation(pulse);

			// Recorded so the next edit, undo, redo, clear or resolve can stop and clear this
			// mark.
			animatedViewList.Add (view);
		}
		bool rowGameIsFull(LineType type, int index){

			if(type == LineType.Row){
				// Rows and Columns are walked with ElementAt, so the index must be less than the
				// grid size.
				return currentGame.CurentGame.Rows.ElementAt (index).IsFull;
			}else{
				return currentGame.CurentGame.Columns.ElementAt (index).IsFull;
			}
		}

		/// <summary>
		/// Each index chooses a bar from the row or column bar layer. The bar gets a red image and
		/// the pulse animation and is recorded for cancelling.
		/// </summary>
		void animateRowError(LineType type, List<int> index ){

			List<ImageView> list = new List<ImageView>();

			if(type == LineType.Row){
				list = errorImageViewLine;
			}else{
				list = errorImageViewColumn;
			}

			int count = index.Count();

			for (int i=0; i < count; i++) {

				Animation pulse = AnimationUtils.LoadAnimation (Activity, Resource.Animation.pulseError);

		
				ImageView view = list [index[i]];
				view.SetImageResource (Resource.Drawable.bordRed);
			
				view.StartAnimation (pulse);
				animatedViewList.Add(view);
			}
		}

		/// <summary>
		/// Stops the pulse and removes the image from every marked view, then empties the list, so
		/// marks never pile up across checks.
		/// </summary>
		void cancelErrorAnimation(){

			int count = animatedViewList.Count();

			for(int i =0 ; i < count ; i++ ){
				animatedViewList[i].ClearAnimation ();
				animatedViewList [i].SetImageDrawable (null);
			}

			animatedViewList.Clear ();
		}


		void finishGame()
		{
			// Setting this first makes every later cell tap return at once.
			gameFinished = true;
			((MainActivity)Activity).removeCurrentGame();
			myTimer.stopTimer ();

			if (((MainActivity)Activity).saveManager.getOptionSound()) {
				((MainActivity)Activity).sounds.PlaySound (Resource.Raw.Special);
			}

			// Achievements are sent only when the game was solved without resolve and an
			// achievement manager exists. Scores are sent only for 8x8 and 12x12 grids.
			if (!usedResolve && ((MainActivity)Activity).mAchievManager != null) {
				((MainActivity)Activity).mAchievManager.sendAchivement (currentGame.Time, currentGame.GeneratedGame.Level);
				((MainActivity)Activity).mAchievManager.incrementNBGame (1);

				if (currentGame.GeneratedGame.Puzzle.Size == 12 || currentGame.GeneratedGame.Puzzle.Size == 8) {
					if ( ((MainActivity)Activity).mAchievManager != null){
						((MainActivity)Activity).mAchievManager.submitScore (currentGame.GeneratedGame.Level,currentGame.Time, currentGame.CurentGame.Size);
					}
				}
			}

			animAllView ();
		}
		/// <summary>
		/// Dissolves every cell in a random order, each one starting 50 ms after the one before.
		/// With 64 cells the last one starts at 3150 ms.
		/// </summary>
		void animAllView()
		{
			int taille = listImg.Count;
			int delay = 0;
			Random r = new Random ();
			List<int> aleat = new List<int>();

			// Draws random indices and keeps only new ones until every index from 0 to taille - 1
			// appears once, giving a random order of the cells.
			while(aleat.Count < taille){
				int num = r.Next (0,taille);

				if(! aleat.Contains(num)){
					aleat.Add (num);
				}
			}

			for (int i = 0; i < taille; i++) {
				Animation anim = AnimationUtils.LoadAnimation (Activity, Resource.Animation.rotation_dissolution);
				anim.StartOffset = (long)delay;

				// Only the animation that starts last gets the end listener, so the fragment is
				// popped after that animation ends.
				if (i == taille - 1) {
					anim.SetAnimationListener (new AnimationListenerEndCallback
						((c) => { 
							((MainActivity)Activity).popBackStackFragment(); },
						 (c) => { }
						)
					);
				}

				listImg[aleat[i]].StartAnimation (anim);

				delay += 50;
			}
		}

		/// <summary>
		/// Shows a two-button dialog with a transparent background, no title bar and the app font.
		/// Cancel only closes it; the accept button runs the given action and then closes it.
		/// </summary>
		private void creatDialog(String title,String txt,String txt_accept,Action accept_action){

			Drawable d = new ColorDrawable(global::Android.Graphics.Color.Transparent);

			Dialog dial = new Dialog (Activity);
			dial.Window.SetBackgroundDrawable (d);
			dial.Window.RequestFeature (WindowFeatures.NoTitle);
			dial.SetContentView (Resource.Layout.ActionDialog);

			// The font is loaded from assets again each time a dialog is shown.
			global::Android.Graphics.Typeface tf = global::Android.Graphics.Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/FredokaOne-Regular.ttf");

			TextView titleView = dial.FindViewById<TextView>(Resource.Id.dialogTitle);
			titleView.SetTypeface (tf, global::Android.Graphics.TypefaceStyle.Normal);
			titleView.Text = title;

			TextView message = dial.FindViewById<TextView>(Resource.Id.dialogMessage);
			message.SetTypeface (tf, global::Android.Graphics.TypefaceStyle.Normal);
			message.Text = txt;

			Button annuler = dial.FindViewById<Button>(Resource.Id.cancelDialogButton);
			annuler.SetTypeface (tf, global::Android.Graphics.TypefaceStyle.Normal);
			annuler.Click += (sender, e) => {
				dial.Dismiss();
			};

			Button sresolve = dial.FindViewById<Button> (Resource.Id.solveDialogButton);
			sresolve.SetTypeface (tf, global::Android.Graphics.TypefaceStyle.Normal);
			sresolve.Text = txt_accept;
			sresolve.SetTypeface (tf, global::Android.Graphics.TypefaceStyle.Normal);
			sresolve.Click += (sender, e) => {
				accept_action();

				dial.Dismiss();
			};

			dial.Show ();

		}
		/// <summary>
		/// Removes the game from the activity's list, disables every control and cell view, and
		/// writes the stored solution into each unlocked cell. The views then change image with a
		/// shrink-bounce animation.
		/// </summary>
		void resolveGrid()
		{
			((MainActivity)Activity).removeCurrentGame();
			cancelErrorAnimation ();

			clearButton.Enabled = false;
			redoButton.Enabled = false;
			undoButton.Enabled=false;
			resolveButton.Enabled = false;

			int size = currentGame.CurentGame.Size;

			Random r = new Random ();

			for (int i=0 ; i<size ; i++){
				for(int j=0 ; j<size ; j++){

					ICell playerCell = currentGame.CurentGame [i * size + j];
					ICell solutionCell = currentGame.GeneratedGame.Solution [i * size + j];
					ImageView currentView = listImg [i * size + j];
					// Disabling each cell view stops further taps after the solution is shown.
					currentView.Enabled = false;

					if (!playerCell.IsLocked) {
						playerCell.Digit = solutionCell.Digit;

						global::Android.Views.Animations.Animation shrink = global::Android.Views.Animations.AnimationUtils.LoadAnimation (Activity, Resource.Animation.shrink_bounce_down);
						// Each cell gets a random delay that is a multiple of 50 ms below size² ×
						// 50. For an 8x8 grid that is between 0 and 3150 ms, so the solution
						// appears in a scattered order.
						int delay = r.Next (0, size*size) * 50;
						shrink.StartOffset = (long)(delay);
						currentView.StartAnimation (shrink);
						currentView.SetImageResource ((int)typeof (Resource.Drawable).GetField ("Level"
													+ ((int)currentGame.GeneratedGame.Level + 1)  + "Cell" 
													+ solutionCell.Digit).GetValue (null));
					}
				}
			}

		}


		public override void OnResume ()
		{
			base.OnResume ();
			// The game clock runs only while the fragment is visible. OnPause pauses it and
			// refreshes the main grid so it shows the saved progress.
			myTimer.resumeTimer ();

			((MainActivity)Activity).buyButton.Visibility = ViewStates.Invisible;
			((MainActivity)Activity).backButton.Visibility = ViewStates.Visible;
		}

		public override void OnPause ()
		{
			base.OnPause ();
			myTimer.pauseTimer ();
			((MainActivity)Activity).mainGridFragment.refreshGrid ();

			((MainActivity)Activity).buyButton.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Gives the activity's title, back button, buy button and option button back their
		/// non-game state, undoing what OnActivityCreated and resolve changed.
		/// </summary>
		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			((MainActivity)Activity).optionButton.Enabled = true;

			((MainActivity)Activity).backButton.Visibility = ViewStates.Invisible;
			((MainActivity)Activity).titleNavBar.Text=Resources.GetString(Resource.String.name);

			((MainActivity)Activity).buyButton.Visibility = ViewStates.Visible;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// The game screen is left for good: no game is open, so a rotation reopens none, and
			// a pending check is dropped.
			((MainActivity)Activity).currentGamePosition = -1;
			if (aTimer != null) {
				aTimer.Enabled = false;
			}
		}
		/// <summary>
		/// Starts the game clock from the saved seconds and shows it in four single-digit text
		/// views.
		/// </summary>
		void setTimer()
		{
			myTimer = new Timer (currentGame.Time);
			TextView timerTenMin = View.FindViewById<TextView> (Resource.Id.timerTenMin );
			TextView timerUnityMin = View.FindViewById<TextView> (Resource.Id.timerUnityMin);
			TextView timerTenSec = View.FindViewById<TextView> (Resource.Id.timerTenSec);
			TextView timerUnitySec = View.FindViewById<TextView> (Resource.Id.timerUnitySec);



			// TimeSpan "mm" and "ss" give two-digit minute and second fields, which are split into
			// digits: 125 seconds gives "02" and "05", shown as 0, 2, 0, 5. Hours are not shown.
			TimeSpan timeFormat = TimeSpan.FromSeconds (currentGame.Time);
			timerTenMin.Text = timeFormat.ToString ("mm").Substring (0,1);
			timerUnityMin.Text = timeFormat.ToString ("mm").Substring (1,1);
			timerTenSec.Text = timeFormat.ToString ("ss").Substring (0,1);
			timerUnitySec.Text = timeFormat.ToString ("ss").Substring (1,1);

			// The tick callback runs off the UI thread. It saves the elapsed seconds into the game
			// and then sends the digit updates to the UI thread.
			myTimer.startTimer ((time) => {
				currentGame.Time = (int)time.TotalSeconds;

				string min = time.ToString ("mm");
				string sec = time.ToString ("ss");

				Activity.RunOnUiThread (() => {
					timerTenMin.Text = min.Substring (0, 1);
					timerUnityMin.Text = min.Substring (1, 1);
					timerTenSec.Text = sec.Substring (0, 1);
					timerUnitySec.Text = sec.Substring (1, 1);
				});
			});
		}
	}
}
