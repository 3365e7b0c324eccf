/*
 * Declares the handler type for clicks that also report the clicked position.
 */
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

namespace Takuzu.Android
{
	public delegate void ClickEventHandler(object sender, int position);
}
