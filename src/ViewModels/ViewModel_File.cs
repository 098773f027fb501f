/*
 * Mirrors the app's text in ruff.txt in local storage through PCLStorage. Load or Create opens the
 * file and must run before Update, which writes through the stored _file handle. Load also reads
 * the saved text and pads it according to the startup settings before Get_content hands it out.
 * Update merges overlapping calls so that a call arriving during a write does not start a second
 * write. Export writes the database's plain-text export to ruff.backup.txt through a separate
 * handle.
 */
using System;
using System.Threading.Tasks;
using PCLStorage;
using Android.Webkit;
using ruff.shared.Classes;
using Android.Content.Res;
using ruff.droid.Models;
using ruff.droid.ViewModels;

namespace ruff.ViewModels
{
    public class ViewModel_File
    {
        IFile _backup;
        bool _operation_in_progress = false;
        IFile _file;
        private string _content;
        private string _pending;

        public ViewModel_File()
        {
        }

        /// <summary>
        /// Opens or creates ruff.txt and overwrites it with the text area's current contents. Any
        /// failure returns false, and _file may then be left unset.
        /// </summary>
        public async Task<bool> Create()
        {
            try
            {
                IFolder folder = PCLStorage.FileSystem.Current.LocalStorage;
                _file = await folder.CreateFileAsync("ruff.txt", CreationCollisionOption.OpenIfExists);

                //init file
                await _file.WriteAllTextAsync(Fragment_Textarea.Instance().Textarea().Text);

                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        public async Task<bool> Export()
        {
            try
            {
                IFolder folder = PCLStorage.FileSystem.Current.LocalStorage;

                // The backup is kept in _backup, so later Update calls still write to ruff.txt.
                _backup = await folder.CreateFileAsync("ruff.backup.txt", CreationCollisionOption.OpenIfExists);

                //init file
                await _backup.WriteAllTextAsync(ViewModel_Droid.Instance().Db().exportPlainText());

                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// For example, content "abc" with the "paragraph" and "top" settings becomes two newlines
        /// followed by "abc". With neither "paragraph" nor "top", "abc" becomes "abc " so that
        /// typing continues after a space, and empty content stays empty.
        /// </summary>
        public async Task<bool> Load()
        { 
            try
            {
                IFolder folder = PCLStorage.FileSystem.Current.LocalStorage;
                _file = await folder.CreateFileAsync("ruff.txt", CreationCollisionOption.OpenIfExists);

                _content = await _file.ReadAllTextAsync();
                _content = ruff.shared.Classes.Helper_String.RemoveTrailingSpaces(_content);

                if (Settings_Droid.Instance().StartupCreateNew() == "paragraph")
                {
                    if (Settings_Droid.Instance().StartupTypeFrom() == "top")
                    {
                        _content = Environment.NewLine + Environment.NewLine + _content;
                    }
                    else
                    { 
                        _content = _content + Environment.NewLine + Environment.NewLine;
                    }
                }
                else if (Settings_Droid.Instance().StartupTypeFrom() != "top")
                {
                    if(_content != "")
                    {
                        _content += " ";
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the write fails.
        /// </summary>
        public async Task<bool> Update(string contents)
        {
            try
            {
                // A call that arrives while a write is in progress leaves its text in _pending,
                // and the running call writes it next, so the newest text is always saved.
                _pending = contents;
                // Only the first caller enters the loop. Later callers just leave their text in
                // _pending and return true at once.
                if (!_operation_in_progress)
                {
                    _operation_in_progress = true;

                    while (_pending != null)
                    {
                        contents = _pending;
                        _pending = null;
                        await _file.WriteAllTextAsync(contents);
                    }

                    // The flag is cleared before the backup step, so a call made during that await
                    // starts its own write loop.
                    _operation_in_progress = false;

                    if (_backup == null)
                    {
                        _backup = await PCLStorage.FileSystem.Current.LocalStorage.CreateFileAsync("ruff.backup.txt", CreationCollisionOption.OpenIfExists);
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                // Resetting the flag keeps a failed write from blocking every later Update; the
                // next call replaces whatever is still in _pending.
                _operation_in_progress = false;
                return false;
            }
        }

        /// <summary>
        /// Returns the padded text from the last successful Load, or null before one has run.
        /// </summary>
        public string Get_content()
        {
            return this._content;
        }

        public IFile GetFile()
        {
            return _file;
        }
    }
}
