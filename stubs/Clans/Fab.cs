// Stand-in for the Clans.Fab plugin (com.github.clans.fab): FloatingActionMenu, a menu button whose
// FloatingActionButton children show while it is open, and FloatingActionButton with its label.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Clans.Fab
{
    public class FloatingActionMenu : ViewGroup
    {
        public FloatingActionMenu(Context context) : base(context) { }
        public FloatingActionMenu(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FloatingActionMenu(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public bool IsOpened { get; private set; }
        protected internal override bool Stacks(bool horizontal) => !horizontal;

        /// <summary>Action buttons stay hidden while the menu is closed.</summary>
        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (!IsOpened && child.Visibility == ViewStates.Visible) child.Visibility = ViewStates.Invisible;
        }

        /// <summary>A tap on the menu button toggles the menu.</summary>
        public override bool PerformClick()
        {
            if (!Enabled) return false;
            Toggle(true);
            return true;
        }

        public void Open(bool animate) => Show(true);
        public void Close(bool animate) => Show(false);
        public void Toggle(bool animate) => Show(!IsOpened);

        void Show(bool open)
        {
            if (IsOpened == open) return;
            IsOpened = open;
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i).Visibility != ViewStates.Gone) GetChildAt(i).Visibility = open ? ViewStates.Visible : ViewStates.Invisible;
        }
    }

    public class FloatingActionButton : Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LabelText = Stubs.ResourceText.Resolve(attrs?.GetAttributeValue(null, "fab_label"));
        }
        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public string LabelText { get; set; }

        /// <summary>A closed menu lays its buttons out hidden again (its onLayout calls hide()).</summary>
        public override ViewStates Visibility
        {
            get => base.Visibility;
            set => base.Visibility = value == ViewStates.Visible && Parent is FloatingActionMenu m && !m.IsOpened ? ViewStates.Invisible : value;
        }
    }
}
