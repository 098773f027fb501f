// Stand-in for AndroidX.Core: ContextCompat (permission check, colours), ActivityCompat (permission requests)
// and ResourcesCompat (font resources as named typefaces).
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static int CheckSelfPermission(Context context, string permission) => (int)context.CheckSelfPermission(permission);
        public static int GetColor(Context context, int id) => Android.Content.Res.Resources.ColorValue(id);
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>Asks the user for the permissions (the device's user allows them); the result reaches the
        /// activity's OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        /// <summary>True only after the user denied the permission once; the device's user never denies.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
    }
}

namespace AndroidX.Core.Content.Resources
{
    public sealed class ResourcesCompat
    {
        public static Typeface GetFont(Context context, int id) => context.Resources.GetFont(id);
    }
}
