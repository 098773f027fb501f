// Stand-in for the text selection action mode of Android's editable TextView (its Editor): a long press
// shows the floating menu with Cut and Copy (when text is selected), Paste (when the clipboard holds
// something) and Select all; the item chosen goes to the view's OnTextContextMenuItem.
using Android.Views;

namespace Android.Widget
{
    public partial class TextView
    {
        public override bool PerformLongClick()
        {
            if (base.PerformLongClick()) return true;
            if (!DefaultEditable || !Enabled) return false;
            new Stubs.TextActionMode(this).Show();
            return true;
        }
    }
}

namespace Stubs
{
    public sealed class TextActionMode : PopupMenuBase
    {
        readonly Android.Widget.TextView _view;

        public TextActionMode(Android.Widget.TextView view) : base(view.Context, view, 0)
        {
            _view = view;
            if (view.HasSelection)
            {
                Menu.Add(0, Android.Resource.Id.Cut, 0, "Cut");
                Menu.Add(0, Android.Resource.Id.Copy, 0, "Copy");
            }
            if (Device.Clipboard?.ItemCount > 0) Menu.Add(0, Android.Resource.Id.Paste, 0, "Paste");
            if (view.Length() > 0 && !(System.Math.Min(view.SelectionStart, view.SelectionEnd) == 0 && System.Math.Max(view.SelectionStart, view.SelectionEnd) == view.Length()))
                Menu.Add(0, Android.Resource.Id.SelectAll, 0, "Select all");
        }

        protected override bool ItemClicked(IMenuItem item) => _view.OnTextContextMenuItem(item.ItemId);
        protected override void Dismissed() { }
    }
}
