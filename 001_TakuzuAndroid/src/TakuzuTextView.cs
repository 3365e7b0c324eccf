/*
 * A TextView that reads a font asset path from its TakuzuTextView XML attribute and applies that
 * typeface when it is created.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Takuzu.Android
{
    class TakuzuTextView:TextView
    {
        Context context;

        private string ttfName;

        public TakuzuTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.context = context;

            int len = attrs.AttributeCount;
            global::Android.Content.Res.TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.TakuzuTextView);

            // Index 0 is the first attribute of the TakuzuTextView styleable; the array is
            // recycled right after reading.
            ttfName = a.GetNonResourceString(0);
            a.Recycle();
            init();
        }

        void init()
        {

            Typeface tf = Typeface.CreateFromAsset(context.Assets, ttfName);

            SetTypeface(tf, TypefaceStyle.Normal);
        }
    }
}
