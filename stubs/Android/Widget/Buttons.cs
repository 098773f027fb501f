// Stand-in for Mono.Android's Android.Widget buttons: Button, CompoundButton (checked state toggled by a
// tap, CheckedChange event) and CheckBox, on the TextView.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        bool _checked;
        public virtual bool Checked
        {
            get => _checked;
            set { if (_checked == value) return; _checked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
        }
        public virtual void Toggle() => Checked = !Checked;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the state, then the click listeners run.</summary>
        public override bool PerformClick()
        {
            // A disabled button neither toggles nor clicks here, while Android's toggles even when
            // disabled. This override always returns true, where Android returns the result of the
            // base performClick.
            if (!Enabled) return false;
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}
