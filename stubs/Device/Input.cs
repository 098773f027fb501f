// Stand-in for the device's input: the focused view, and keys and characters typed into it as the soft
// keyboard sends them (characters committed into the focused field's Editable, Enter and Del as key events).
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Stubs
{
    public static partial class Device
    {
        /// <summary>The view holding focus (where keys go), or null.</summary>
        public static View Focused { get; internal set; }

        /// <summary>Types one character into the focused view: '\n' is the Enter key, anything else is committed
        /// into the focused enabled EditText over its selection, the caret ending after it. False when nothing took it.</summary>
        public static bool Type(char c)
        {
            if (c == '\n') return Key(Keycode.Enter);
            if (!(Focused is EditText t) || !t.Enabled) return false;
            Commit(t.EditableText, c.ToString());
            return true;
        }

        /// <summary>A bare key into the focused view: down then up, each to its key listener first, then the view.</summary>
        public static bool Key(Keycode key)
        {
            var v = Focused;
            if (v == null) return false;
            bool down = v.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, key));
            bool up = v.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, key));
            return down || up;
        }

        /// <summary>The keyboard's commit: the caret put at the end of the selection, then the selection replaced.</summary>
        internal static void Commit(IEditable e, string text)
        {
            int a = Selection.GetSelectionStart(e), b = Selection.GetSelectionEnd(e);
            if (a < 0) a = 0;
            if (b < 0) b = 0;
            if (b < a) (a, b) = (b, a);
            Selection.SetSelection(e, b);
            e.Replace(a, b, text);
        }
    }
}
