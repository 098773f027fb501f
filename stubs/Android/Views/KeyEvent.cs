// Stand-in for Mono.Android's key input: Android.Views.KeyEvent, Keycode, KeyEventActions, View.IOnKeyListener
// with the KeyPress event, key dispatch (listener first, then OnKeyDown/OnKeyUp), and view focus.
using System;
using Android.Runtime;

namespace Android.Views
{
    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode
    {
        Unknown = 0, Back = 4, Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Comma = 55, Period = 56, Tab = 61, Space = 62, Enter = 66, Del = 67, ForwardDel = 112, MoveHome = 122, MoveEnd = 123,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount => 0;
        public int UnicodeChar => KeyCode == Keycode.Enter ? '\n' : KeyCode == Keycode.Space ? ' ' : KeyCode == Keycode.Tab ? '\t'
            : KeyCode >= Keycode.A && KeyCode <= Keycode.Z ? 'a' + (KeyCode - Keycode.A) : KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9 ? '0' + (KeyCode - Keycode.Num0)
            : KeyCode == Keycode.Comma ? ',' : KeyCode == Keycode.Period ? '.' : 0;
    }

    public partial class View
    {
        public interface IOnKeyListener { bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e); }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        IOnKeyListener _onKey;
        public void SetOnKeyListener(IOnKeyListener l) => _onKey = l;

        sealed class KeyPressListener : Java.Lang.Object, IOnKeyListener
        {
            public EventHandler<KeyEventArgs> Handler;
            public bool OnKey(View v, Keycode keyCode, KeyEvent e)
            {
                var args = new KeyEventArgs(true, keyCode, e);
                Handler?.Invoke(v, args);
                return args.Handled;
            }
        }
        /// <summary>Shares the one key listener slot with SetOnKeyListener, as the binding does.</summary>
        public event EventHandler<KeyEventArgs> KeyPress
        {
            add { if (!(_onKey is KeyPressListener k)) _onKey = k = new KeyPressListener(); k.Handler += value; }
            remove { if (_onKey is KeyPressListener k) { k.Handler -= value; if (k.Handler == null) _onKey = null; } }
        }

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
            if (this is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    if (g.GetChildAt(i).RequestFocus()) return true;
            return false;
        }

        public virtual void ClearFocus() { if (IsFocused) Stubs.Device.Focused = null; }
    }
}
