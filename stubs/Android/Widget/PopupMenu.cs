// Stand-in for Mono.Android's Android.Widget.PopupMenu and AndroidX.AppCompat.Widget.PopupMenu: a menu
// from menu XML shown by an anchor; the device holds the open one and taps its items.
using System;
using Android.Content;
using Android.Views;

namespace Stubs
{
    /// <summary>What both popup menus share: the menu, showing, and a tap on an item.</summary>
    public abstract class PopupMenuBase : Java.Lang.Object
    {
        protected PopupMenuBase(Context context, View anchor, int gravity) { Context = context; Anchor = anchor; Gravity = gravity; }
        public Context Context { get; }
        public View Anchor { get; }
        public int Gravity { get; set; }
        public IMenu Menu { get; } = new Menu();
        public MenuInflater MenuInflater => new MenuInflater(Context);
        public bool IsShowing { get; private set; }

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);

        public void Show() { IsShowing = true; Device.Popup = this; }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            if (Device.Popup == this) Device.Popup = null;
            Dismissed();
        }

        /// <summary>A tap on a shown item: the click listener and event, then the popup closes.</summary>
        public bool Choose(int itemId)
        {
            var item = Menu.FindItem(itemId);
            if (!IsShowing || item == null || !item.IsVisible || !item.IsEnabled) throw new InvalidOperationException("no menu item " + ResourceMap.Name(itemId).name + " showing");
            bool handled = ItemClicked(item);
            Dismiss();
            return handled;
        }

        protected abstract bool ItemClicked(IMenuItem item);
        protected abstract void Dismissed();
    }

    /// <summary>The listeners and events of a popup menu class TSelf.</summary>
    public abstract class PopupMenuBase<TSelf> : PopupMenuBase where TSelf : PopupMenuBase<TSelf>
    {
        protected PopupMenuBase(Context context, View anchor, int gravity) : base(context, anchor, gravity) { }

        public interface IOnMenuItemClickListener { bool OnMenuItemClick(IMenuItem item); }
        public interface IOnDismissListener { void OnDismiss(TSelf menu); }
        IOnMenuItemClickListener _click; IOnDismissListener _dismiss;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _click = listener;
        public void SetOnDismissListener(IOnDismissListener listener) => _dismiss = listener;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        /// <summary>
        /// The listener and the MenuItemClick handlers both run, and the handlers see the
        /// listener's result as Handled. In Mono.Android, the event and SetOnMenuItemClickListener
        /// share one Java listener, so whichever is set later replaces the other.
        /// </summary>
        protected override bool ItemClicked(IMenuItem item)
        {
            bool handled = _click?.OnMenuItemClick(item) ?? false;
            var e = new MenuItemClickEventArgs(handled, item);
            MenuItemClick?.Invoke(this, e);
            return e.Handled;
        }
        protected override void Dismissed() { _dismiss?.OnDismiss((TSelf)this); DismissEvent?.Invoke(this, new DismissEventArgs((TSelf)this)); }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(TSelf menu) { Menu = menu; }
            public TSelf Menu { get; }
        }
    }
}

namespace Android.Widget
{
    public class PopupMenu : Stubs.PopupMenuBase<PopupMenu>
    {
        public PopupMenu(Context context, View anchor) : this(context, anchor, (int)GravityFlags.NoGravity) { }
        public PopupMenu(Context context, View anchor, int gravity) : base(context, anchor, gravity) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class PopupMenu : Stubs.PopupMenuBase<PopupMenu>
    {
        public PopupMenu(Context context, View anchor) : this(context, anchor, (int)GravityFlags.NoGravity) { }
        public PopupMenu(Context context, View anchor, int gravity) : base(context, anchor, gravity) { }
    }
}
