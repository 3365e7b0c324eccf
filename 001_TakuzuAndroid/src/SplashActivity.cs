/*
 * Shows the loading layout in fixed portrait orientation as the launcher screen, then opens
 * MainActivity with a slide animation after three seconds. NoHistory keeps the splash off the back
 * stack, so going back from MainActivity does not return to it.
 */
namespace Takuzu.Android
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Support.V4.App;

    using System.Timers;

    [Activity(Label = "Takuzu", Theme = "@android:style/Theme.Holo.Light.NoActionBar.Fullscreen", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : Activity
    {
        public SplashActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.layout_view_loading_screen);

            // A System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default.
            // Disabling it inside the handler makes MainActivity start only once.
            var aTimer = new System.Timers.Timer(3000);

            aTimer.Elapsed += (source, e) =>
                {
                    aTimer.Enabled = false;
                    aTimer.Stop();

                    var intent = new Intent(this, typeof(MainActivity));
                    var bundleAnim = ActivityOptionsCompat.MakeCustomAnimation(this, Resource.Animation.right_in, Resource.Animation.right_out).ToBundle();
                    this.StartActivity(intent, bundleAnim);
                };

            aTimer.Enabled = true;
        }
    }
}
