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
        }
    }
}
