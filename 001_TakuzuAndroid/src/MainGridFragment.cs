/*
 * Shows the saved games in a GridView and reports taps to its owner. Once the activity exists, it
 * binds a MainGridAdapter to MainActivity's ListGame, shows the activity's buy button and forwards
 * each tapped position through OnClick. refreshGrid asks the adapter to redraw after that list
 * changes.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Takuzu.Android
{
    public class MainGridFragment : Fragment
    {
        GridView mGridView;
        MainGridAdapter mGridAdapter;

        public event ClickEventHandler OnClick;

        public MainGridFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Main_Grid, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            mGridView = View.FindViewById<GridView>(Resource.Id.MainGrid);
            mGridAdapter = new MainGridAdapter(Activity, ((MainActivity)Activity).ListGame);
            mGridView.Adapter = mGridAdapter;
            ((MainActivity) Activity).buyButton.Visibility = ViewStates.Visible;

            // The forwarded position includes the extra last tile, whose index equals the number
            // of games.
            mGridView.ItemClick += (sender, args) =>
            {
                if (OnClick != null)
                    OnClick(this, args.Position);
            };
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public void refreshGrid()
        {
            // Valid only after OnActivityCreated has created the adapter.
            this.mGridAdapter.NotifyDataSetChanged();
        }
   }
}
