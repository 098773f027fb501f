/*
 * Asks for storage permission through the Plugin.Permissions cross-platform API and reports
 * whether it ends up granted. When it is not granted, an alert is shown.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace ruff.droid.Classes
{
	public class Helper_Permissions
	{
        public static async Task<bool> RequestStoragePermission()
        {
            var permission = Permission.Storage;
            // The user is asked only when the current status is not granted. The result for
            // Storage replaces the status if the request returned one.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission);

                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });

                if (results.ContainsKey(permission))
                    status = results[permission];
            }

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // A denied or unknown status shows a plain alert on the main activity and returns
            // false.
            var alert = new AlertDialog.Builder(Activity_Main.Instance()).Create();
            alert.SetTitle("Storage permission");
            alert.SetMessage("This app needs storage permission");
            alert.Show();
            return false;
        }
    }
}
