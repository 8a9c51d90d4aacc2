/*
 * Android ViewCellRenderer subclass whose GetCellCore hands each cell to the base renderer and
 * returns that native view unchanged.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace xamformsdemo.Droid.CustomRenderers
{
    public class LongPressViewCellRenderer : ViewCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {

            // convertView is passed on so the base renderer can reuse recycled list rows.
            var view = base.GetCellCore(item, convertView, parent, context);

            return view;
        }

    }


}
