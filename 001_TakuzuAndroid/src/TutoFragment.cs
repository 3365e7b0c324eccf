/*
 * Runs an interactive Takuzu tutorial inside MainActivity. A Level.One game is generated when the
 * fragment starts. Four layers are stacked in one RelativeLayout: empty cell backgrounds that
 * double as per-cell error markers, a column of bars marking rows, a row of bars marking columns,
 * and the clickable game grid on top. Each tap cycles a cell and restarts a one-second timer. When
 * the timer fires, the grid is validated off the UI thread and the result goes back to the UI
 * thread. A full, error-free grid plays a shuffled cell animation and rebuilds the board.
 * Otherwise the offending cells or lines are highlighted until the next tap. The fragment borrows
 * MainActivity's navigation bar and restores it when its view is destroyed.
 */
namespace Takuzu.Android
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Timers;

    using MELVINIX.Takuzu.Algorithms;
    using MELVINIX.Takuzu.Model;
    using MELVINIX.Takuzu.Model.Validators;

    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.OS;
    using global::Android.Support.V4.App;
    using global::Android.Views;
    using global::Android.Views.Animations;
    using global::Android.Widget;

    using Java.Lang;

    using Console = System.Console;
    using Math = System.Math;
    using String = System.String;
    using Error = MELVINIX.Takuzu.Model.Validators.Error;
    using Orientation = global::Android.Widget.Orientation;
    using ImageView = global::Android.Widget.ImageView;
    using LinearLayout = global::Android.Widget.LinearLayout;
    using RelativeLayout = global::Android.Widget.RelativeLayout;
    using FrameLayout = global::Android.Widget.FrameLayout;
    using TextView = global::Android.Widget.TextView;
    using global::Android.Gms.Common;
    using global::Android.Widget;
    using global::Android.Views;
    using global::Android.Gms.Games;
    using global::Android.Gms.Common.Apis;
    using global::Android.Util;
    using global::Android.Content.Res;

    public class TutoFragment : global::Android.App.Fragment
    {
        /// <summary>
        /// Holds the game-grid cell images in row-major order, which is the order animAllView
        /// indexes and shuffles.
        /// </summary>
        private readonly List<ImageView> listImg = new List<ImageView>();
        /// <summary>
        /// Holds the row marker bars, where index i belongs to row i. The column lists play the
        /// same role for columns.
        /// </summary>
        private readonly List<ImageView> errorImageViewLine = new List<ImageView>();
        private readonly List<ImageView> errorImageViewColumn = new List<ImageView>();
        /// <summary>
        /// Collects every view given an error icon, so the next tap can clear them all through
        /// cancelErrorAnimation.
        /// </summary>
        private readonly List<ImageView> animatedViewList = new List<ImageView>();
        /// <summary>
        /// The validator is static and so shared by every instance of this fragment.
        /// </summary>
        private static Validator validator = new CompleteValidator();
        private View view;
        private String titleSave;
        private ViewStates saveViewStates;
        private String saveBackButtonText;
        private Game tutoGame;
        public int screenWidth;
        public int screenHeight;

        private LinearLayout result;
        private LinearLayout resultGameGrid;

        /// <summary>
        /// While this is true, cell taps are ignored. It is set by finishGame and cleared when the
        /// board is rebuilt.
        /// </summary>
        private bool gameFinished;

        private bool full;
        private List<Error> errorList;

        /// <summary>
        /// Holds the background cell views indexed [row, column]. They sit under the game cells and
        /// show per-cell error icons.
        /// </summary>
        private global::Android.Widget.ImageView[,] errorImageViewGrid;

        /// <summary>
        /// Holds the pending validation timer. Only the most recent one is kept, so a new tap can
        /// disable it.
        /// </summary>
        private System.Timers.Timer aTimer;
        private RelativeLayout gamePreviewContainer;

        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            this.view = inflater.Inflate(Resource.Layout.layout_activity_tuto, container, false);

            return this.view;
        }

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (((MainActivity)this.Activity).isTablet)
            {
                ((MainActivity)this.Activity).RequestedOrientation = ScreenOrientation.Locked;
            }

            // An 80 dp margin is removed from each screen side. At density 2.0 on a
            // 1080-pixel-wide screen, the padding is 160, so screenWidth is 920 and each cell of a
            // Size-4 grid is 230 pixels.
            float density = Activity.Resources.DisplayMetrics.Density;
            int padding = (int)(80 * density);
            this.screenWidth = this.Activity.Resources.DisplayMetrics.WidthPixels - padding;
            this.screenHeight = this.Activity.Resources.DisplayMetrics.HeightPixels - padding;

            ((MainActivity)this.Activity).optionButton.Visibility = ViewStates.Invisible;
            ((MainActivity)this.Activity).okButton.Visibility = ViewStates.Visible;

            // The title, back button state and back text are saved here and put back in
            // OnDestroyView, so the shared navigation bar looks as it did before the tutorial.
            this.titleSave = ((MainActivity)this.Activity).titleNavBar.Text;
            ((MainActivity)this.Activity).titleNavBar.Text = this.Resources.GetString(Resource.String.tutorialTitle);

            this.saveViewStates = ((MainActivity)this.Activity).backButton.Visibility;
            ((MainActivity)this.Activity).backButton.Visibility = ViewStates.Visible;
            this.saveBackButtonText = ((MainActivity)this.Activity).backButtonText.Text;
            ((MainActivity)this.Activity).backButtonText.Text = this.Resources.GetString(Resource.String.button_back);
            ((MainActivity)this.Activity).okButton.Visibility = ViewStates.Invisible;

            // tuto
            this.tutoGame = new Game(new Generator().Generate(4, Level.One));
            // Error generation is switched on before any validation runs. Because the validator is
            // static, the setting stays on for every later use of it.
            validator.GenerateErrors = true;
            this.setTutoGameView();
        }

        /// <summary>
        /// Can be called again after a finish. It reuses the container and removes the previous
        /// layers instead of looking the container up again.
        /// </summary>
        private void setTutoGameView()
        {
            // The grid is reset with ClearUnlockedCells before any view is built, because the cell
            // views read each cell's digit when they are created.
            this.tutoGame.CurentGame.ClearUnlockedCells();
            this.gameFinished = false;
            if (this.gamePreviewContainer == null)
            {
                this.gamePreviewContainer = this.view.FindViewById<RelativeLayout>(Resource.Id.container_view_preview);
            }
            else
            {
                this.gamePreviewContainer.RemoveAllViews();
            }

            // The layer views are built on a worker thread and attached on the UI thread. The
            // AddView order matters: later children draw on top, so the game grid comes last and
            // is the layer that receives taps.
            var buildThread = new System.Threading.Thread(() =>
                {
                    View gameEmptyPreview = this.creatGameEmptyGridView(this.tutoGame.CurentGame);
                    View errorLine = this.creatErrorViewLine(true);
                    View errorColumn = this.creatErrorViewLine(false);
                    View gamePreview = this.creatGameGridView(this.tutoGame.CurentGame, 1);

                    Activity.RunOnUiThread(() =>
                        {
                            this.gamePreviewContainer.AddView(gameEmptyPreview);
                            this.gamePreviewContainer.AddView(errorLine);
                            this.gamePreviewContainer.AddView(errorColumn);
                            this.gamePreviewContainer.AddView(gamePreview);
                        });
                });
            buildThread.Start();
        }

        /// <summary>
        /// Builds one square layer of lenGrid equal slots, each holding a centered bar a fifth of a
        /// cell thick. With isLine set, the slots stack vertically and the bars lie horizontally,
        /// marking rows. Otherwise the slots run horizontally with vertical bars, marking columns.
        /// The target list is cleared first, so slot i is always list entry i.
        /// </summary>
        private View creatErrorViewLine(bool isLine)
        {
            if (isLine)
            {
                this.errorImageViewLine.Clear();
            }
            else
            {
                this.errorImageViewColumn.Clear();
            }

            var lenGrid = this.tutoGame.CurentGame.Size;
            int imgSize = this.screenWidth/lenGrid;
            // In landscape, the height limits the cell size, so the layer stays square and matches
            // the grid.
            if (!((MainActivity)this.Activity).isPortrait)
            {
                imgSize = this.screenHeight/lenGrid;
            }

            var linearLayoutLine = new LinearLayout(this.Activity);
            LinearLayout.LayoutParams paramsL;
            if (((MainActivity)this.Activity).isPortrait)
            {
                paramsL = new LinearLayout.LayoutParams(this.screenWidth, this.screenWidth, weight: lenGrid);
            }
            else
            {
                paramsL = new LinearLayout.LayoutParams(this.screenHeight, this.screenHeight, weight: lenGrid);
            }

            linearLayoutLine.LayoutParameters = paramsL;
            if (isLine)
            {
                linearLayoutLine.Orientation = Orientation.Vertical;
            }
            else
            {
                linearLayoutLine.Orientation = Orientation.Horizontal;
            }

            for (int i = 0; i < lenGrid; i++)
            {
                var linearLayoutElem = new RelativeLayout(this.Activity);
                var paramsE = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                paramsE.Weight = 1;
                linearLayoutElem.LayoutParameters = paramsE;

                var image = new ImageView(this.Activity);
                RelativeLayout.LayoutParams paramsImg;
                if (isLine)
                {
                    paramsImg = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, imgSize / 5);
                }
                else
                {
                    paramsImg = new RelativeLayout.LayoutParams(imgSize / 5, ViewGroup.LayoutParams.MatchParent);
                }

                paramsImg.AddRule(LayoutRules.CenterInParent);
                image.LayoutParameters = paramsImg;

                if (isLine)
                {
                    this.errorImageViewLine.Add(image);
                }
                else
                {
                    this.errorImageViewColumn.Add(image);
                }
                linearLayoutElem.AddView(image);
                linearLayoutLine.AddView(linearLayoutElem);
            }

            return linearLayoutLine;
        }

        /// <summary>
        /// Rebuilds errorImageViewGrid as a fresh len by len array, so these background cells line
        /// up with the game cells drawn above them.
        /// </summary>
        private View creatGameEmptyGridView(IGrid grid)
        {
            this.result = new LinearLayout(this.Activity);
            FrameLayout.LayoutParams paramsOrigin = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            this.result.LayoutParameters = paramsOrigin;
            this.result.Orientation = Orientation.Vertical;
            this.result.SetGravity(GravityFlags.Center);

            int len = grid.Size;
            int imgSize = this.screenWidth / len;
            if (!((MainActivity)this.Activity).isPortrait)
            {
                imgSize = this.screenHeight / len;
            }

            this.errorImageViewGrid = new global::Android.Widget.ImageView[len, len];

            for (int i = 0; i < len; i++)
            {
                var linearLayout = new LinearLayout(this.Activity);
                FrameLayout.LayoutParams params1 = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                linearLayout.LayoutParameters = params1;
                linearLayout.Orientation = Orientation.Horizontal;

                for (int j = 0; j < len; j++)
                {
                    var image = new ImageView(this.Activity);
                    FrameLayout.LayoutParams params2 = new FrameLayout.LayoutParams(imgSize, imgSize);
                    image.LayoutParameters = params2;
                    image.SetBackgroundResource(Resource.Drawable.Level1CellEmpty);
                    this.errorImageViewGrid[i, j] = image;
                    linearLayout.AddView(image);
                }

                this.result.AddView(linearLayout);
            }

            return this.result;
        }

        /// <summary>
        /// Cells are read row-major as grid[i * len + j]. With len 4, row 2 and column 1 are cell
        /// 9. The drawable for each cell is found by reflection from a name built from the level,
        /// the cell's digit and "Locked" for locked cells.
        /// </summary>
        private View creatGameGridView(IGrid grid, int level)
        {
            this.listImg.Clear();

            this.resultGameGrid = new LinearLayout(this.Activity);
            FrameLayout.LayoutParams paramsOrigin = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            this.resultGameGrid.LayoutParameters = paramsOrigin;
            this.resultGameGrid.Orientation = global::Android.Widget.Orientation.Vertical;
            this.resultGameGrid.SetGravity(GravityFlags.Center);

            int len = grid.Size;
            int imgSize = this.screenWidth / len;
            if (!((MainActivity)this.Activity).isPortrait)
            {
                imgSize = this.screenHeight / len;
            }

            for (int i = 0; i < len; i++)
            {
                LinearLayout linearLayout = new LinearLayout(this.Activity);
                FrameLayout.LayoutParams params1 = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                linearLayout.LayoutParameters = params1;
                linearLayout.Orientation = global::Android.Widget.Orientation.Horizontal;

                for (int j = 0; j < len; j++)
                {
                    // A variable declared inside the loop gives each click handler its own cell.
                    var cell = grid[i * len + j];

                    var buble = new ImageView(this.Activity);
                    FrameLayout.LayoutParams params2 = new FrameLayout.LayoutParams(imgSize, imgSize);
                    params2.Gravity = GravityFlags.Center;

                    this.listImg.Add(buble);
                    buble.LayoutParameters = params2;

                    // Cells with Digit.None get no image, so the empty background beneath shows
                    // through.
                    if (cell.Digit != Digit.None)
                    {
                        if (cell.IsLocked)
                        {
                            buble.SetImageResource((int)typeof(Resource.Drawable).GetField("Level" + level + "Cell" + cell.Digit + "Locked").GetValue(null));
                        }
                        else
                        {
                            buble.SetImageResource((int)typeof(Resource.Drawable).GetField("Level" + level + "Cell" + cell.Digit).GetValue(null));
                        }
                    }

                    // Locked cells receive no click handler and cannot be changed.
                    if (!cell.IsLocked)
                    {
                        buble.Click += (c, e) =>
                        {
                            if (this.gameFinished)
                            {
                                return;
                            }

                            /* reset error image */
                            this.cancelErrorAnimation();

                            // Each tap moves the cell to its next digit with GetNext. The value
                            // None clears the image, and any other value shows its drawable with
                            // the flip animation.
                            cell.Digit = cell.Digit.GetNext();

                            if (cell.Digit != Digit.None)
                            {
                                if (((MainActivity)this.Activity).saveManager.getOptionSound())
                                {
                                    ((MainActivity)this.Activity).sounds.PlaySound(Resource.Raw.flipping_card_5);
                                }

                                /* anomation */
                                var scale = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.scale_flipping);

                                buble.SetImageResource((int)typeof(Resource.Drawable).GetField("Level" + level + "Cell" + cell.Digit).GetValue(null));
                                buble.StartAnimation(scale);
                            }
                            else
                            {
                                if (((MainActivity)this.Activity).saveManager.getOptionSound())
                                {
                                    ((MainActivity)this.Activity).sounds.PlaySound(Resource.Raw.sound2);
                                }

                                buble.SetImageDrawable(null);
                            }


                            // Disabling the old timer and starting a new one delays validation
                            // until one second after the last tap, so quick taps trigger a single
                            // check.
                            if (this.aTimer != null)
                            {
                                this.aTimer.Enabled = false;
                            }

                            this.aTimer = new System.Timers.Timer(1000);
                            this.aTimer.Elapsed += this.validateModification;
                            this.aTimer.Enabled = true;
                        };
                    }

                    linearLayout.AddView(buble);
                }

                this.resultGameGrid.AddView(linearLayout);
            }

            return this.resultGameGrid;
        }

        private void cancelErrorAnimation()
        {
            int count = this.animatedViewList.Count();
            for (int i = 0; i < count; i++)
            {
                this.animatedViewList[i].ClearAnimation();
                this.animatedViewList[i].SetImageDrawable(null);
            }

            this.animatedViewList.Clear();
        }

        /// <summary>
        /// Runs on a timer thread. The firing timer is stopped first because it would otherwise
        /// repeat every second. The grid state and a copy of the errors are captured here, and the
        /// UI is changed only inside RunOnUiThread. A grid that is not full and has no errors shows
        /// nothing.
        /// </summary>
        private void validateModification(System.Object source, ElapsedEventArgs e)
        {
            ((System.Timers.Timer)source).Enabled = false;
            this.full = this.tutoGame.CurentGame.IsFull;
            validator.Validate(this.tutoGame.CurentGame);
            this.errorList = validator.Errors.ToList();

            Activity.RunOnUiThread(() =>
                {
                                        int errorCount = this.errorList.Count;
                    if (this.full && errorCount == 0)
                    {
                        this.finishGame();
                    }
                    else
                    {
                        if (errorCount != 0)
                        {
                            this.setErrorIndicator(errorCount);
                        }
                    }
                });
        }

        /// <summary>
        /// Plays the error sound once per error. A count error is shown only after its line is
        /// full, so lines still being filled are not flagged. Sequence errors mark cells,
        /// identical-line errors mark every listed line, and other error types are not shown.
        /// </summary>
        private void setErrorIndicator(int count)
        {
            foreach (var error in this.errorList)
            {
                if (((MainActivity)this.Activity).saveManager.getOptionSound())
                {
                    /* alert */
                    ((MainActivity)this.Activity).sounds.PlaySound(Resource.Raw.Error);
                }

                // row
                if (error is DigitCountError && this.rowGameIsFull(((DigitCountError)error).LineType, ((DigitCountError)error).LineIndex))
                {
                    var data = new List<int> { ((DigitCountError)error).LineIndex };
                    this.animateRowError(((DigitCountError)error).LineType, data);
                }
                else if (error is DigitSequenceError)
                {
                    this.animateSequenceDigitError((DigitSequenceError)error);
                }

                // doublon
                else if (error is IdenticalLinesError)
                {
                    var data = new List<int>(((IdenticalLinesError)error).LineIndices);
                    this.animateRowError(((IdenticalLinesError)error).LineType, data);
                }
            }
        }
        /// <summary>
        /// For a column, LineIndex is the column and the sequence walks down the rows. A column-2
        /// error starting at 0 with length 3 marks cells [0,2], [1,2] and [2,2]. For a row, the
        /// indices are the other way round.
        /// </summary>
        private void animateSequenceDigitError(DigitSequenceError error)
        {
            var rowIndex = error.LineIndex;
            var startIndex = error.SequenceIndex;
            var sequenceLength = error.SequenceLength;
            var type = error.LineType;

            for (int i = startIndex; i < startIndex + sequenceLength; i++)
            {
                if (type == LineType.Column)
                {
                    this.animateDigitError(this.errorImageViewGrid[i, rowIndex]);
                }
                else
                {
                    this.animateDigitError(this.errorImageViewGrid[rowIndex, i]);
                }
            }
        }

        /// <summary>
        /// The error icon goes on the background cell under the game cell. Recording the view lets
        /// the next tap clear it.
        /// </summary>
        private void animateDigitError(ImageView view)
        {
            view.SetImageResource(Resource.Drawable.error);
            var scale = AnimationUtils.LoadAnimation(Activity, Resource.Animation.scale_error_cell);
            view.StartAnimation(scale);
            this.animatedViewList.Add(view);
        }

        /// <summary>
        /// Looks up the line by position in the Rows or Columns sequence of the current grid.
        /// </summary>
        private bool rowGameIsFull(LineType type, int index)
        {
            if (type == LineType.Column)
            {
                return this.tutoGame.CurentGame.Columns.ElementAt(index).IsFull;
            }
            else
            {
                return this.tutoGame.CurentGame.Rows.ElementAt(index).IsFull;
            }
        }

        /// <summary>
        /// Column errors use the column bars, and row errors use the row bars. Each index in the
        /// list selects a bar by line number.
        /// </summary>
        private void animateRowError(LineType type, List<int> index)
        {
            List<ImageView> listIcon;
            if (type == LineType.Column)
            {
                listIcon = this.errorImageViewColumn;
            }
            else
            {
                listIcon = this.errorImageViewLine;
            }

            int count = index.Count();
            for (int i = 0; i < count; i++)
            {
                var scale = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.scale_error_cell);
                var view = listIcon[index[i]];
                view.SetImageResource(Resource.Drawable.error_line);
                view.StartAnimation(scale);
                this.animatedViewList.Add(view);
            }
        }

        /// <summary>
        /// Draws random indices until every one of 0 to len-1 appears once, which gives a shuffled
        /// order for the cells. Each cell's scale_up animation starts 50 ms after the previous one,
        /// so 16 cells start between 0 and 750 ms. The listener sits on the animation with the
        /// largest offset, and when it ends the board is rebuilt for another round.
        /// </summary>
        private void animAllView()
        {
            int len = this.listImg.Count;
            var rand = new Random();
            var randomList = new List<int>();

            int x = 0;
            while (randomList.Count < len)
            {
                x = rand.Next(0, len);
                if (!randomList.Contains(x))
                {
                    randomList.Add(x);
                }
            }

            int offset = 0;
            for (int i = 0; i < len; i++)
            {
                var sclip = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.scale_up);
                sclip.StartOffset = offset;
                if (i == len - 1)
                {
                    sclip.SetAnimationListener(new AnimationListenerEndCallback(
                                (Animation obj) =>
                                {
                                    this.setTutoGameView();
                                },
                                (Animation obj) =>
                                {
                                }
                            ));
                }

                this.listImg[randomList[i]].StartAnimation(sclip);
                offset += 50;
            }
        }

        private void finishGame()
        {
            // The flag is set before the animation starts, so taps made during it are ignored
            // until setTutoGameView clears it.
            this.gameFinished = true;
            this.animAllView();
        }

        /// <summary>
        /// Puts back the navigation bar values saved in OnActivityCreated and makes the option
        /// button visible again. The OK button is left visible.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ((MainActivity)this.Activity).okButton.Visibility = ViewStates.Invisible;
            ((MainActivity)this.Activity).optionButton.Visibility = ViewStates.Visible;
            ((MainActivity)this.Activity).titleNavBar.Text = this.titleSave;
            ((MainActivity)this.Activity).backButton.Visibility = this.saveViewStates;
            ((MainActivity)this.Activity).backButtonText.Text = this.saveBackButtonText;
            ((MainActivity)this.Activity).okButton.Visibility = ViewStates.Visible;
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // A pending check is dropped once the tutorial is left.
            if (this.aTimer != null)
            {
                this.aTimer.Enabled = false;
            }
        }
    }
}
