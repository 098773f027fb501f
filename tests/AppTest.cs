// Launches the app on the device stand-in in a fresh data folder, as the host does, and drives it
// with the host's commands.
using System;
using System.IO;
using System.Linq;
using Android.Widget;
using Stubs;

namespace Tests
{
    public abstract class AppTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ruff-test-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Program.Launch(Folder);
        }

        public void Dispose()
        {
            Device.Stop();
        }

        /// <summary>Runs host commands in order (see the README).</summary>
        protected static void Do(params string[] commands)
        {
            foreach (var c in commands) Program.Run(c);
        }

        /// <summary>The visible screen, one view a line.</summary>
        protected static string Screen => string.Join("\n", Program.Screen());

        protected static EditText Textarea => ruff.Activity_Main.Instance().Content().Textarea();

        protected static string Text() => OnMain(() => Textarea.Text);

        /// <summary>The screen line of the first visible view with that id, trimmed; null when none shows.</summary>
        protected static string Line(string id) => OnMain(() => Program.Screen()).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(id + " "));

        /// <summary>Runs app code on the main thread.</summary>
        protected static T OnMain<T>(Func<T> f) => Device.Looper.Run(f);

        protected static void OnMain(Action a) => Device.Looper.Run(a);
    }
}
