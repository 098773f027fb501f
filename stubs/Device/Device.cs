// Stand-in for the Android device as a whole: the app's data folder, the main looper, and (in the other
// partial files) the launcher, keyboard, dialogs, toasts, intents, clipboard and widget host.
using System;
using System.IO;

namespace Stubs
{
    public static partial class Device
    {
        public static MainLooper Looper { get; private set; }
        public static string DataFolder { get; private set; }

        /// <summary>Powers the device on with the app's data folder (Environment.SpecialFolder.Personal).</summary>
        public static void Start(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataFolder); // .NET's Personal is the XDG documents folder
            Looper ??= new MainLooper();
            // A fresh device: nothing on screen, in the clipboard or on the home screen.
            _stack.Clear(); Dialogs.Clear(); Popup = null; Focused = null; KeyboardUp = false; Clipboard = null;
            _widgets.Clear(); Toasts.Clear(); _toastsTaken = 0; SentIntents.Clear(); _intentsTaken = 0;
        }
    }
}
