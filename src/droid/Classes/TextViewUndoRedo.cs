/*
 * Undo and redo for a TextView. A text watcher records each change as the replaced and inserted
 * text at an offset, EditHistory keeps these in a list with a cursor, and undo or redo writes one
 * entry back. The watcher reports to whichever instance the static _instance holds, so the most
 * recently constructed one records edits. mIsUndoOrRedo is raised around each replay so the replay
 * isn't recorded. The history can be saved to and restored from shared preferences under a key
 * prefix, checked against a hash of the text.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Lang;
using ruff.droid.ViewModels;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ruff.droid.Classes
{
    public class TextViewUndoRedo
    {
        /// <summary>
        /// True only while undo or redo is replacing text; the watcher skips changes while it is
        /// set.
        /// </summary>
        public bool mIsUndoOrRedo = false;

        /// <summary>
        /// Offset of the last undo or redo; it is -1 until the first one.
        /// </summary>
        public int _pos_postOp = -1;

        public EditHistory mEditHistory;
        private EditTextChangeListener mChangeListener;
        private TextView mTextView;

        /// <summary>
        /// _instance is what the watcher reads, and it is null while disconnected; _instanceDC
        /// keeps the instance so reconnect can restore it.
        /// </summary>
        public static TextViewUndoRedo _instance;
        public static TextViewUndoRedo _instanceDC;


        public TextViewUndoRedo(TextView textView)
        {
            _instance = this;
            _instanceDC = this;

            mTextView = textView;
            mEditHistory = new EditHistory();
            mChangeListener = new EditTextChangeListener();
            mTextView.AddTextChangedListener(mChangeListener);
        }

        public void disconnect()
        {
            _instance = null;
            mTextView.RemoveTextChangedListener(mChangeListener);
        }
        public void reconnect()
        {
            _instance = _instanceDC;
            mTextView.AddTextChangedListener(mChangeListener);
        }

        public void setMaxHistorySize(int maxHistorySize)
        {
            mEditHistory.setMaxHistorySize(maxHistorySize);
        }

        public void clearHistory()
        {
            mEditHistory.clear();
        }

        /// <summary>
        /// Undo is possible while the cursor is past the first entry.
        /// </summary>
        public bool getCanUndo()
        {
            return mEditHistory.mmPosition > 0;
        }

        public void undo()
        {
            try
            {
                // getPrevious has already moved the cursor back one step, so a later redo returns
                // this same entry.
                EditItem edit = mEditHistory.getPrevious();
                if (edit == null)
                {
                    return;
                }

                IEditable text = mTextView.EditableText;
                int start = edit.mmStart;
                _pos_postOp = start;

                int end = start;
                // The span to replace is the text the edit inserted. For example, typing "cat" at
                // 5 over nothing stores start 5, before "" and after "cat"; undo then replaces 5
                // to 8 with "" and leaves the caret at 5.
                if (edit.mmAfter != null)
                {
                    end += edit.mmAfter.Length();
                }
                else
                {
                    end = end;
                }

                // Set around Replace so the watcher ignores this change. If Replace throws, the
                // catch clears it so later typing is still recorded.
                mIsUndoOrRedo = true;
                text.Replace(start, end, edit.mmBefore);
                mIsUndoOrRedo = false;

                int selectPostion = -1;
                if (edit.mmBefore == null)
                {
                    selectPostion = start;
                }
                else
                {
                    selectPostion = start + edit.mmBefore.Length();
                }

                Selection.SetSelection(text, selectPostion);

            }
            catch (System.Exception)
            {
                mIsUndoOrRedo = false;
            }
        }

        public bool getCanRedo()
        {
            return mEditHistory.mmPosition < mEditHistory.mmHistory.Count();
        }

        public void redo()
        {
            try
            {
                EditItem edit = mEditHistory.getNext();
                if (edit == null)
                {
                    return;
                }

                IEditable text = mTextView.EditableText;
                int start = edit.mmStart;

                int end = start;
                // Redo replaces the span the edit removed with the text it inserted, the reverse
                // of undo. In the example above, 5 to 5 becomes "cat" and the caret goes to 8.
                if (edit.mmBefore != null)
                {
                    end += edit.mmBefore.Length();
                }
                else
                {
                    end = end;
                }

                mIsUndoOrRedo = true;
                text.Replace(start, end, edit.mmAfter);
                mIsUndoOrRedo = false;

                // After a redo, the caret goes to the end of the new text, as selectPostion below.
                _pos_postOp = start + edit.mmAfter.Length();

                int selectPostion = -1;
                if (edit.mmAfter == null)
                {
                    selectPostion = start;
                }
                else
                {
                    selectPostion = start + edit.mmAfter.Length();
                }

                Selection.SetSelection(text, selectPostion);

            }
            catch (System.Exception)
            {
                mIsUndoOrRedo = false;
            }
         }

        public void storePersistentState(ISharedPreferencesEditor editor, string prefix)
        {
            // The hash of the current text is saved so the restore can tell whether the text
            // changed in the meantime. Java's string hash stays the same from one process to the next.
            editor.PutString(prefix + ".hash", Java.Lang.String.ValueOf(new Java.Lang.String(mTextView.Text.ToString()).GetHashCode()));
            editor.PutInt(prefix + ".maxSize", mEditHistory.mmMaxHistorySize);
            editor.PutInt(prefix + ".position", mEditHistory.mmPosition);
            // Entries are written as prefix.0, prefix.1 and so on, in list order, each with start,
            // before and after. The size tells the restore how many entries to read.
            editor.PutInt(prefix + ".size", mEditHistory.mmHistory.Count());
            int i = 0;
            foreach (EditItem edit in mEditHistory.mmHistory)
            {
                string itemPrefix = prefix + "." + i.ToString();
                editor.PutInt(itemPrefix + ".start", edit.mmStart);
                editor.PutString(itemPrefix + ".before", edit.mmBefore.ToString());
                editor.PutString(itemPrefix + ".after", edit.mmAfter.ToString());

                i++;
            }
        }

        /// <summary>
        /// A failed restore leaves an empty history rather than a partial one.
        /// </summary>
        public bool restorePersistentState(ISharedPreferences sp, string prefix)
        {
            bool success = doRestorePersistentState(sp, prefix);
            if (!success)
            {
                mEditHistory.clear();
            }

            return success;
        }

        private bool doRestorePersistentState(ISharedPreferences sp, string prefix)
        {
            // With nothing saved there is nothing to restore. This counts as success and leaves
            // the current history as it is.
            string hash = sp.GetString(prefix + ".hash", null);
            if (hash == null)
            {
                return true;
            }
            // A saved history only fits the text it was made for, so a different hash rejects it.
            if (Java.Lang.Integer.ValueOf(hash).IntValue() != new Java.Lang.String(mTextView.Text.ToString()).GetHashCode())
            {
                return false;
            }

            mEditHistory.clear();
            // The size limit is set before the entries are added, so add trims them to it as they
            // go.
            mEditHistory.mmMaxHistorySize = sp.GetInt(prefix + ".maxSize", -1);

            int count = sp.GetInt(prefix + ".size", -1);
            if (count == -1)
            {
                return false;
            }
            // Any entry with a missing field makes the whole restore fail.
            for (int i = 0; i < count; i++)
            {
                string itemPrefix = prefix + "." + i.ToString();

                int start = sp.GetInt(itemPrefix + ".start", -1);
                string before = sp.GetString(itemPrefix + ".before", null);
                string after = sp.GetString(itemPrefix + ".after", null);
                if (start == -1 || before == null || after == null)
                {
                    return false;
                }
                // Each add after clear appends at the end, because the cursor equals the list
                // length here.
                mEditHistory.add(new EditItem(start, new Java.Lang.String(before), new Java.Lang.String(after)));
            }

            // The cursor is read last and overwrites the one add built up, bringing back how many
            // steps had been undone.
            mEditHistory.mmPosition = sp.GetInt(prefix + ".position", -1);
            if (mEditHistory.mmPosition == -1)
            {
                return false;
            }

            return true;
            }


        /// <summary>
        /// History of edits with a cursor: entries before mmPosition can be undone, and entries
        /// from it onward can be redone. An mmMaxHistorySize of -1 means no limit.
        /// </summary>
        public class EditHistory
        {
            public int mmPosition;
            public int mmMaxHistorySize = -1;

            public LinkedList<EditItem> mmHistory = new LinkedList<EditItem> ();

            public void clear()
            {
                mmPosition = 0;
                mmHistory.Clear();
            }

            public void add(EditItem item)
            {
                // A new edit discards the redo tail. For example, with [A, B, C] and cursor 1,
                // adding D removes C and B, giving [A, D] and cursor 2.
                while (mmHistory.Count() > mmPosition)
                {
                    mmHistory.RemoveLast();
                }
                mmHistory.AddLast(item);
                mmPosition++;

                if (mmMaxHistorySize >= 0)
                {
                    trimHistory();
                }
            }

            public void setMaxHistorySize(int maxHistorySize)
            {
                mmMaxHistorySize = maxHistorySize;
                if (mmMaxHistorySize >= 0)
                {
                    trimHistory();
                }
            }

            private void trimHistory()
            {
                // Drops the oldest entries and moves the cursor back with them, not below 0. With
                // a limit of 2, [A, B, C] at cursor 3 becomes [B, C] at cursor 2.
                while (mmHistory.Count() > mmMaxHistorySize)
                {
                    mmHistory.RemoveFirst();
                    mmPosition--;
                }
                if (mmPosition < 0)
                {
                    mmPosition = 0;
                }
            }

            public EditItem getPrevious()
            {
                if (mmPosition == 0)
                {
                    return null;
                }

                mmPosition--;
                // ElementAt walks the linked list from its head, so each step costs time in
                // proportion to the cursor.
                return mmHistory.ElementAt(mmPosition);
            }

            public EditItem getNext()
            {
                if (mmPosition >= mmHistory.Count())
                {
                    return null;
                }

                EditItem item = mmHistory.ElementAt(mmPosition);
                mmPosition++;
                return item;
            }
        }


        /// <summary>
        /// One change: at mmStart, mmBefore was replaced by mmAfter. Either may be empty, for a
        /// pure insert or a pure delete.
        /// </summary>
        public class EditItem
        {
            public int mmStart;
            public ICharSequence mmBefore;
            public ICharSequence mmAfter;

            public EditItem(int start, ICharSequence before, ICharSequence after)
            {
                mmStart = start;
                mmBefore = before;
                mmAfter = after;
            }
        }

        /// <summary>
        /// Relies on the text view calling BeforeTextChanged and then OnTextChanged for each
        /// change, as Android does. That way mBeforeChange holds the removed text when
        /// OnTextChanged records the edit.
        /// </summary>
        public class EditTextChangeListener : Java.Lang.Object, ITextWatcher
        {
            private ICharSequence mBeforeChange;
            private ICharSequence mBeforeChangeOverride;
            private ICharSequence mPrevBeforeChange;
            private ICharSequence mAfterChange;

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
                try
                {
                    if (TextViewUndoRedo._instance == null)
                    {
                        return;
                    }

                    if (TextViewUndoRedo._instance.mIsUndoOrRedo)
                    {
                        return;
                    }

                    try
                    {
                        // A change that arrives within 1 s of _lastFetch uses the old text held
                        // back by OnTextChanged, so the deletion and the text that replaces it
                        // form one edit.
                        // fast clearing of textarea — used to compensate for the lagging during paste and SpellChecker AI
                        if ((DateTime.Now.Subtract(Fragment_Textarea.TextWatcher._lastFetch)).TotalMilliseconds <= 1000 && mBeforeChangeOverride != null)
                        {
                            mBeforeChange = mBeforeChangeOverride;
                            mBeforeChangeOverride = null;
                        }
                        else
                        {
                            mBeforeChange = new Java.Lang.String(s.SubSequence(start, start + count));
                        }

                    }
                    catch(System.Exception)
                    {
                        mBeforeChange = new Java.Lang.String(s.SubSequence(start, start + count));
                    }

                }
                catch (System.Exception)
                {
                }
            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
                try
                {
                    if (TextViewUndoRedo._instance == null)
                    {
                        return;
                    }

                    if (TextViewUndoRedo._instance.mIsUndoOrRedo)
                    {
                        return;
                    }
                    
                    // The inserted text is the part of s from start for count characters, read
                    // after the change.
                    mAfterChange = new Java.Lang.String(s.SubSequence(start, start + count));

                    DateTime now = DateTime.Now; // serves to catch up current timestamp for checks below

                    string strAfterChange = mAfterChange.ToString();

                    // skip catching things like double enters to exiting end markup tag if the `\n` key was pressed with 5 sec
                    if (mPrevBeforeChange != null && mPrevBeforeChange.ToString() == mBeforeChange.ToString() && strAfterChange == "\n")
                    {
                        if ((now.Subtract(Fragment_Textarea.TextWatcher._lastAutoMagic)).TotalMilliseconds <= 5000)
                        {
                            return;
                        }
                    }

                    // skip catching changes after style change
                    if ((now.Subtract(Fragment_Textarea.TextWatcher._lastStyleChange)).TotalMilliseconds <= 1000)
                    {
                        return;
                    }

                    // SpellChecker changes the text in the text editor almost with a few seconds of delay
                    // so it is necessary to track that situation and store old text too
                    if ((now.Subtract(Fragment_Textarea.TextWatcher._lastFetch)).TotalMilliseconds <= 1000 && strAfterChange.Length == 0)
                    {
                        // Nothing is recorded for this deletion. Its removed text waits in
                        // mBeforeChangeOverride for the BeforeTextChanged of the next change
                        // within 1 s.
                        mBeforeChangeOverride = mBeforeChange;
                        return;
                    }
                    

                    TextViewUndoRedo._instance.mEditHistory.add(new EditItem(start, mBeforeChange, mAfterChange));

                    // Kept for the newline check above, which compares the next change's removed
                    // text with this one.
                    mPrevBeforeChange = mBeforeChange;

                    // Lets the toolbar update its paste, redo and undo state after each recorded
                    // edit, when a toolbar exists.
                    if (ViewModel_Toolbar_Droid.Toolbar() != null)
                    {
                        ViewModel_Toolbar_Droid.Toolbar().UpdatePasteRedoUndoAlphas();
                    }


                }
                catch (System.Exception)
                {
                }
            }

            public void AfterTextChanged(IEditable s)
            {
            }
        }
    }
}
