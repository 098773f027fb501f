// Launches the app on the device stand-in in a fresh data folder, as the host does, and drives it
// with the host's commands.
using System;
using System.IO;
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

        /// <summary>Runs app code on the main thread.</summary>
        protected static T OnMain<T>(Func<T> f) => Device.Looper.Run(f);

        protected static void OnMain(Action a) => Device.Looper.Run(a);
    }
}
