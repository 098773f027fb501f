// Stand-in for Mono.Android's Android.App.Dialog and AlertDialog (+ Builder), Android.Content.IDialogInterface and
// its click listener, and Android.Resource.Id (the framework's view ids the dialog's views carry).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Stubs;

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Button1 = 16908313, Button2 = 16908314, Button3 = 16908315, Content = 16908290, Copy = 16908321, Cut = 16908320,
                Message = 16908299, Paste = 16908322, SelectAll = 16908319, Title = 16908310;
        }
    }
}

namespace Android.App
{
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    /// <summary>A window over the activity; the device shows the last one opened (Stubs.Device.Dialog).</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool _created;
        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>Builds the dialog's views (on first show).</summary>
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        public virtual void Show()
        {
            if (!_created) { _created = true; OnCreate(null); }
            if (IsShowing) return;
            IsShowing = true;
            Device.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Device.Dialogs.Remove(this);
        }

        public void Cancel() => Dismiss();

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
    }

    public class AlertDialog : Dialog
    {
        string _title, _message;
        readonly Dictionary<int, (string text, Action<IDialogInterface, int> click)> _buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();

        protected AlertDialog(Context context) : this(context, 0) { }
        protected AlertDialog(Context context, int themeResId) : base(new ContextThemeWrapper(context, themeResId)) { }

        public void SetTitle(string title) { _title = title; if (FindViewById<TextView>(Resource.Id.Title) is TextView t) { t.Text = title; t.Visibility = Vis(title); } }
        public void SetMessage(string message) { _message = message; if (FindViewById<TextView>(Resource.Id.Message) is TextView t) { t.Text = message; t.Visibility = Vis(message); } }
        internal void SetButton(int which, string text, Action<IDialogInterface, int> click) => _buttons[which] = (text, click);

        static ViewStates Vis(string s) => string.IsNullOrEmpty(s) ? ViewStates.Gone : ViewStates.Visible;
        /// <summary>
        /// Any value other than Positive or Negative maps to Button3 here, so GetButton with an
        /// unknown type gives the neutral button, whereas Android's AlertDialog.getButton gives
        /// null for it.
        /// </summary>
        static int ButtonId(int which) => which == (int)DialogButtonType.Positive ? Resource.Id.Button1 : which == (int)DialogButtonType.Negative ? Resource.Id.Button2 : Resource.Id.Button3;

        /// <summary>The button of a DialogButtonType (null before the dialog is shown).</summary>
        public Button GetButton(int whichButton) => FindViewById<Button>(ButtonId(whichButton));

        /// <summary>The alert's layout: title, message, then the neutral, negative and positive buttons.
        /// A button tap calls its listener with the button's type, then dismisses the dialog.</summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Only a title, a message and three buttons are built, whereas Android's alert layout
            // also offers an icon, a custom view and a list, which this stub does not have.
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            root.AddView(new TextView(Context) { Id = Resource.Id.Title, Text = _title ?? "", Visibility = Vis(_title) });
            root.AddView(new TextView(Context) { Id = Resource.Id.Message, Text = _message ?? "", Visibility = Vis(_message) });
            var bar = new LinearLayout(Context);
            foreach (int which in new[] { (int)DialogButtonType.Neutral, (int)DialogButtonType.Negative, (int)DialogButtonType.Positive })
            {
                _buttons.TryGetValue(which, out var b);
                var button = new Button(Context) { Id = ButtonId(which), Text = b.text ?? "", Visibility = Vis(b.text) };
                button.Click += (s, e) => { b.click?.Invoke(this, which); Dismiss(); };
                bar.AddView(button);
            }
            root.AddView(bar);
            ((ViewGroup)Window.DecorView.FindViewById(Resource.Id.Content)).AddView(root);
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { _dialog = new AlertDialog(context, themeResId); }
            public Context Context => _dialog.Context;

            string Text(int resId) => Context.GetString(resId);
            Builder Button(int which, string text, IDialogInterfaceOnClickListener listener)
            { _dialog.SetButton(which, text, listener == null ? null : listener.OnClick); return this; }
            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            { _dialog.SetButton(which, text, handler == null ? null : (d, w) => handler(d, new DialogClickEventArgs(w))); return this; }

            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) => SetMessage(Text(messageId));
            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }

            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button((int)DialogButtonType.Positive, Text(textId), listener);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button((int)DialogButtonType.Negative, Text(textId), listener);
            public Builder SetNeutralButton(int textId, IDialogInterfaceOnClickListener listener) => Button((int)DialogButtonType.Neutral, Text(textId), listener);

            /// <summary>
            /// Create returns the one dialog the builder made in its constructor, so calling it
            /// twice gives the same instance, whereas Android's Builder.create makes a new dialog
            /// on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }
}

namespace Stubs
{
    public static partial class Device
    {
        internal static readonly List<Android.App.Dialog> Dialogs = new List<Android.App.Dialog>();

        /// <summary>The alert dialog on screen (the last one shown and not dismissed), or null.</summary>
        public static Android.App.AlertDialog Dialog => Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] as Android.App.AlertDialog : null;

        /// <summary>The visible views of the dialog's window as text lines.</summary>
        public static List<string> Describe(Android.App.Dialog dialog) => Describe(dialog.Window.DecorView);

        /// <summary>Taps a button of the open alert dialog (its listener runs, then it closes).</summary>
        public static void TapDialogButton(Android.App.DialogButtonType which) => Looper.Run(() =>
        {
            var b = Dialog?.GetButton((int)which) ?? throw new InvalidOperationException("no dialog button " + which);
            if (b.Visibility != Android.Views.ViewStates.Visible) throw new InvalidOperationException("the dialog has no " + which + " button");
            b.PerformClick();
        });
    }
}
