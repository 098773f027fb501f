// Stand-in for Plugin.Permissions (CrossPermissions on the device's runtime permissions) and
// Plugin.CurrentActivity (the activity on screen).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Stubs;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        /// <summary>
        /// Only Storage maps to Android permission names here, so any other permission checks as
        /// Unknown; the plugin maps each to its own manifest permissions.
        /// </summary>
        static string[] Names(Permission p) => p == Permission.Storage
            ? new[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage } : new string[0];

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            var names = Names(permission);
            return Task.FromResult(names.Length == 0 ? PermissionStatus.Unknown : names.All(Device.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        /// <summary>
        /// Always false here; the plugin asks Android whether to show a rationale.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        /// <summary>The system's permission dialog on the activity on screen; the device's user allows.</summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var activity = Device.CurrentActivity;
            var names = permissions.SelectMany(Names).ToArray();
            if (activity != null && names.Length > 0) activity.RequestPermissions(names, 25);
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions) result[p] = await CheckPermissionStatusAsync(p);
            return result;
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new OnScreen();
        sealed class OnScreen : ICurrentActivity { public Android.App.Activity Activity => Device.CurrentActivity; }
    }
}
