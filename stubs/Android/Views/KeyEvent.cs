// Stand-in for Mono.Android's key input: Android.Views.KeyEvent, Keycode, KeyEventActions, View.IOnKeyListener,
// key dispatch (listener first, then OnKeyDown/OnKeyUp), and view focus.
using System;
using Android.Runtime;

namespace Android.Views
{
    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum Keycode { Unknown = 0, Enter = 66, Del = 67 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public partial class View
    {
        public interface IOnKeyListener { bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e); }

        IOnKeyListener _onKey;
        public void SetOnKeyListener(IOnKeyListener l) => _onKey = l;

        /// <summary>A key reaches the view: its key listener first (when enabled), then OnKeyDown/OnKeyUp.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (_onKey != null && Enabled && _onKey.OnKey(this, e.KeyCode, e)) return true;
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        // ---- focus (one focused view on the device, in touch mode) ----
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool IsFocused => Stubs.Device.Focused == this;
        public bool HasFocus { get { for (View v = Stubs.Device.Focused; v != null; v = v.Parent as View) if (v == this) return true; return false; } }

        /// <summary>Takes focus when visible, enabled and focusable in touch mode; a group tries itself, then its children.</summary>
        public virtual bool RequestFocus()
        {
            if (Visibility == ViewStates.Visible && Enabled && Focusable && FocusableInTouchMode)
            {
                Stubs.Device.Focused = this;
                return true;
            }
            if (this is ViewGroup g && Visibility == ViewStates.Visible)
                for (int i = 0; i < g.ChildCount; i++)
                    if (g.GetChildAt(i).RequestFocus()) return true;
            return false;
        }

        public virtual void ClearFocus() { if (IsFocused) Stubs.Device.Focused = null; }
    }
}
