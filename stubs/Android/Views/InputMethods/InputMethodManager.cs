// Stand-in for Mono.Android's Android.Views.InputMethods.InputMethodManager: brings up the device's
// soft keyboard (Stubs.Device.SetKeyboard); Context.GetSystemService(InputMethodService) gives one.
namespace Android.Views.InputMethods
{
    public enum ShowFlags { None = 0, Implicit = 1, Forced = 2 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager() { }

        /// <summary>Brings the keyboard up for the view's window.</summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            if (view == null) return false;
            Stubs.Device.KeyboardWindow = view;
            Stubs.Device.SetKeyboard(true);
            return true;
        }
    }
}
