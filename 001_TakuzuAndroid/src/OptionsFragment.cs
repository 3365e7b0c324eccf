/*
 * Builds the options screen: it fills two radio groups from the saved error and sound settings,
 * wires buttons for sharing, the tutorial, leaderboards, achievements and Google Play Games
 * sign-in, and writes the chosen settings back when paused. Every step goes through public members
 * of the hosting MainActivity, so the fragment can only be attached to that activity.
 * OnActivityCreated makes the navigation bar changes, and OnDestroyView undoes them using the
 * values it saved.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;

namespace Takuzu.Android
{
    /// <summary>
    /// Options screen shown inside MainActivity. It changes the shared navigation bar while visible
    /// and restores it in OnDestroyView.
    /// </summary>
    public class OptionsFragment : Fragment
    {
        /// <summary>
        /// Set by OnCreateView and read by OnActivityCreated, which the fragment lifecycle runs
        /// afterwards, to look up the child views.
        /// </summary>
        private View view;
        private string titleSave;
        /// <summary>
        /// Back button visibility as it was when options opened; it stays hidden while options are
        /// shown.
        /// </summary>
        private ViewStates saveViewStates;
        /// <summary>
        /// Kept as fields because OnPause reads their checked buttons after setup.
        /// </summary>
        RadioGroup errorGroup;
        RadioGroup soundGroup;

        public OptionsFragment()
            : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to the container; the fragment manager adds the returned
            // view.
            view = inflater.Inflate(Resource.Layout.OptionsFragment, container, false);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // On tablets, rotation is locked while options are open and set back to User in
            // OnDestroyView.
            if (((MainActivity)Activity).isTablet)
            {
                ((MainActivity)Activity).RequestedOrientation = ScreenOrientation.Locked;
            }

            ((MainActivity)Activity).optionButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).okButton.Visibility = ViewStates.Visible;
            // The current title and back-button visibility are saved so OnDestroyView can put them
            // back exactly.
            titleSave = ((MainActivity)Activity).titleNavBar.Text;
            ((MainActivity)Activity).titleNavBar.Text = this.Resources.GetString(Resource.String.optionsTitle);
            saveViewStates = ((MainActivity)Activity).backButton.Visibility;
            ((MainActivity)Activity).backButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).buyButton.Visibility = ViewStates.Visible;

            Typeface tf;
            // One font loaded from the app assets is applied to all four radio buttons.
            tf = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/FredokaOne-Regular.ttf");
            var radio1 = view.FindViewById<RadioButton>(Resource.Id.RadioError);
            radio1.SetTypeface(tf, TypefaceStyle.Normal);
            var radio2 = view.FindViewById<RadioButton>(Resource.Id.RadioNoError);
            radio2.SetTypeface(tf, TypefaceStyle.Normal);
            var radio3 = view.FindViewById<RadioButton>(Resource.Id.RadioSon);
            radio3.SetTypeface(tf, TypefaceStyle.Normal);
            var radio4 = view.FindViewById<RadioButton>(Resource.Id.RadioNoSon);
            radio4.SetTypeface(tf, TypefaceStyle.Normal);

            errorGroup = view.FindViewById<RadioGroup>(Resource.Id.GroupeError);
            // Both settings default to on when never saved, so a fresh install shows the error and
            // sound options checked.
            if (((MainActivity)Activity).saveManager.getOptionError())
            {
                errorGroup.Check(Resource.Id.RadioError);
            }
            else
            {
                errorGroup.Check(Resource.Id.RadioNoError);
            }

            soundGroup = view.FindViewById<RadioGroup>(Resource.Id.GroupeSound);
            if (((MainActivity)Activity).saveManager.getOptionSound())
            {
                soundGroup.Check(Resource.Id.RadioSon);
            }
            else
            {
                soundGroup.Check(Resource.Id.RadioNoSon);
            }

            var buttonShare = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutPartager);
            // Sharing builds a plain-text send intent with the app name as subject and a localized
            // message plus store link, then lets the user pick the target app from a chooser.
            buttonShare.Click += (object sender, System.EventArgs e) =>
            {
                Intent sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.SetType("text/plain");
                sendIntent.PutExtra(Intent.ExtraSubject, "Takuzu");
                sendIntent.PutExtra(Intent.ExtraText, this.Resources.GetString(Resource.String.lookAtThisApp) + " http://play.google.com/store/apps/details?id=ch.takuzu.android");
                StartActivity(Intent.CreateChooser(sendIntent, "Partager avec :"));
            };

            var buttonTuto = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutTuto);
            buttonTuto.Click += (object sender, System.EventArgs e) =>
            {
                // A new tutorial fragment is handed to the activity's switchFragment with the tag
                // "Game".
                TutoFragment tutofrag = new TutoFragment();
                ((MainActivity)Activity).switchFragment(tutofrag, "Game");
            };
            var buttonScore = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutScore);
            var buttonTrophy = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutTrophy);
            // The score and trophy handlers call mAchievManager without a null check, so both
            // buttons are enabled only when it exists.
            if (((MainActivity)Activity).mAchievManager != null)
            {
                buttonScore.Enabled = true;
                buttonTrophy.Enabled = true;
            }
            else
            {
                buttonScore.Enabled = false;
                buttonTrophy.Enabled = false;
            }

            buttonScore.Click += (object sender, System.EventArgs e) =>
            {
                ((MainActivity)Activity).mAchievManager.showAllLeaderBoard();
            };

            buttonTrophy.Click += (object sender, System.EventArgs e) =>
            {
                ((MainActivity)Activity).mAchievManager.showAllAchivements();
            };

            var buttonGooglePlayGame = view.FindViewById<RelativeLayout>(Resource.Id.GooglePlayGamesButton);
            var text = view.FindViewById<TextView>(Resource.Id.GooglePlayGamesText);
            // The label and background are chosen once, from the connection state when the screen
            // is set up; they are not refreshed while it stays open.
            if (((MainActivity)Activity).mGoogleApiClient.IsConnected)
            {
                text.Text = this.Resources.GetString(Resource.String.desactiverGooglPlay);
                buttonGooglePlayGame.Background = this.Resources.GetDrawable(Resource.Drawable.greyButton);
            }
            else
            {
                text.Text = this.Resources.GetString(Resource.String.activerGooglePlay);
                buttonGooglePlayGame.Background = this.Resources.GetDrawable(Resource.Drawable.greenButton);
            }

            // The tap toggles the connection based on the state at tap time, then clicks the
            // activity's OK button in code, as if the user had pressed it.
            buttonGooglePlayGame.Click += (object sender, System.EventArgs e) =>
            {
                if (!((MainActivity)Activity).mGoogleApiClient.IsConnected)
                {
                    ((MainActivity)Activity).connectGooglePlayGame();
                }
                else
                {
                    ((MainActivity)Activity).disconnectGooglePlayGame();
                }
                ((MainActivity)Activity).okButton.PerformClick();
            };
        }

        /// <summary>
        /// Reverts each navigation bar change made in OnActivityCreated: OK and buy are hidden
        /// again, options shown, and title and back button take their saved values.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ((MainActivity)Activity).okButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).optionButton.Visibility = ViewStates.Visible;
            ((MainActivity)Activity).titleNavBar.Text = titleSave;
            ((MainActivity)Activity).backButton.Visibility = saveViewStates;
            ((MainActivity)Activity).buyButton.Visibility = ViewStates.Invisible;
            
            if (((MainActivity)Activity).isTablet)
            {
                ((MainActivity)Activity).RequestedOrientation = ScreenOrientation.User;
            }
        }

        /// <summary>
        /// Options are saved on every pause, not only on leaving the screen, so a setting survives
        /// even if the app is stopped while options are open.
        /// </summary>
        public override void OnPause()
        {
            bool boolError = true;
            bool boolSound = true;
            // Only the No buttons count as off; any other state, including a group with nothing
            // checked (-1), saves true.
            if (errorGroup.CheckedRadioButtonId == Resource.Id.RadioNoError)
            {
                boolError = false;
            }

            if (soundGroup.CheckedRadioButtonId == Resource.Id.RadioNoSon)
            {
                boolSound = false;
            }
            ((MainActivity)Activity).saveManager.saveOptions(boolError, boolSound);
            base.OnPause();
        }
    }
}
