/*
 * Holds the state that views share: the current draft from a local database, a draft list, handler
 * objects and a "sniffing" draft with two flags. Each constructor call puts the new object in a
 * static field, so Instance() returns the last one built. init expects _db and _settings to be set
 * already.
 */
using ruff.Classes;
using ruff.Models;
using ruff.shared.Models;
using System.Collections.Generic;

namespace ruff.shared.ViewModels
{
    //The data for our views here
    public class ViewModel : ObservableObject
    {
        public string _error = "";
        protected LocalDatabaseHelper _db;
        protected Draft _draft;
        protected Draft _sniffing;

        protected List<Draft> _drafts;
        protected ViewModel_Draft _draftHandler;
        protected ViewModel_FindHandler _findHandler;
        /// <summary>
        /// Overwritten by every constructor call; Instance() returns it.
        /// </summary>
        protected static ViewModel _instance;
        protected bool _isSniffing;
        private bool _preppingSniff;
        protected Settings _settings;

        public ViewModel() : base()
        {
            _instance = this;
        }

        /// <summary>
        /// Returns false if anything outside the inner select throws, including the insert, the
        /// reselect or the launch-count update.
        /// </summary>
        public bool init(string onboarding = "")
        {
            try
            {
                // A throwing select is swallowed and leaves _draft unchanged, so a null draft
                // still goes down the insert path.
                try
                {
                    _draft = _db.select();
                }
                catch (System.Exception)
                {
                }
                if (_draft == null)
                {
                    // The launch count is read through Settings.Instance() but written through
                    // _settings below. Example: a count of 1 seeds the new draft with the
                    // onboarding text, while 2 seeds an empty draft.
                    if (Settings.Instance().NumLaunches() == 1)
                    {
                        _db.insert(onboarding);
                    }
                    else
                    {
                        _db.insert("");
                    }
                    _draft = _db.select();
                }
                _settings.SetNumLaunches(_settings.NumLaunches() + 1);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public void reloadDb()
        {
            _draft = _db.select();
        }

        public bool IsPreppingSniff()
        {
            return _preppingSniff;
        }

        public bool IsSniffing()
        {
            return _isSniffing;
        }

        public LocalDatabaseHelper Db()
        {
            return _db;
        }

        public ViewModel_Draft DraftHandler()
        {
            return _draftHandler;
        }

        public Draft Draft()
        {
            return _draft;
        }

        public List<Draft> Drafts()
        {
            return _drafts;
        }

        public Draft Sniffing()
        {
            return _sniffing;
        }

        /// <summary>
        /// Preparing also turns on sniffing and loads the draft, but UnsetPreppingSniff clears only
        /// the preparing flag.
        /// </summary>
        public void SetPreppingSniff(int draftId)
        {
            if (!_preppingSniff)
            {
                _preppingSniff = true;
            }
            SetSniffing(draftId);
        }

        public void UnsetPreppingSniff()
        {
            if (_preppingSniff)
            {
                _preppingSniff = false;
            }
        }

        public void SetSniffing(int draftId)
        {
            if (!_isSniffing)
            {
                _isSniffing = true;
            }
            _sniffing = Db().select(draftId);
        }

        public void UnsetSniffing()
        {
            // _sniffing is cleared only while the flag is set.
            if (_isSniffing)
            {
                _isSniffing = false;
                _sniffing = null;
            }
        }

        public static ViewModel Instance()
        {
            return _instance;
        }
    }
}
