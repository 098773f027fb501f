using System;
using System.Threading.Tasks;
using ruff.Classes;
using ruff.droid.Models;
using ruff.shared.Models;
using ruff.shared.ViewModels;

namespace ruff.droid.ViewModels
{
    /// <summary>The view model on Android: drafts in LocalDatabaseHelper_Droid.</summary>
    public class ViewModel_Droid : ViewModel
    {
        public ViewModel_Droid() : base()
        {
            _db = new LocalDatabaseHelper_Droid();
            _settings = Settings.Instance();
            _draftHandler = new ViewModel_Draft_Droid();
            _findHandler = new ViewModel_FindHandler_Droid();
        }

        /// <summary>
        /// Prepares what the widget needs when no activity runs: the settings and the working
        /// draft. Nothing is stored and the launch is not counted, so the first launch still seeds
        /// the onboarding text; with no draft stored yet the widget gets an empty one.
        /// </summary>
        public async Task winit()
        {
            if (Settings.Instance() == null)
            {
                new Settings_Droid();
            }
            _settings = Settings.Instance();

            try
            {
                _draft = await Task.Run(() => _db.select());
            }
            catch (Exception)
            {
                _draft = new Draft() { Content = "" };
            }
        }

        public new LocalDatabaseHelper_Droid Db()
        {
            return (LocalDatabaseHelper_Droid)_db;
        }

        public static new ViewModel_Droid Instance()
        {
            return _instance as ViewModel_Droid;
        }
    }
}
