// Stand-in for Xamarin.Forms.Platform.Android's activity and cell renderer base classes.
using Android.App;
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => Screen.Load(application);
    }

    public class ViewCellRenderer
    {
        // Hands back the recycled native view; the screen draws the cell itself.
        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context) =>
            convertView ?? new global::Android.Views.View(context);
    }
}
