// Stand-in for Mono.Android's Android.Views menus: IMenu, IMenuItem and MenuInflater reading the app's menu
// XML (item ids, titles, checkable/checked, enabled, visible).
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Stubs;

namespace Android.Views
{
    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        bool IsCheckable { get; }
        IMenuItem SetCheckable(bool checkable);
        bool IsChecked { get; }
        IMenuItem SetChecked(bool isChecked);
        bool IsEnabled { get; }
        IMenuItem SetEnabled(bool enabled);
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        /// <summary>Adds the items of the menu resource to the menu, in order.</summary>
        public virtual void Inflate(int menuRes, IMenu menu)
        {
            // Only top-level item elements are read; items inside group elements and submenus are
            // skipped, where Android's MenuInflater builds them too.
            foreach (var e in ResourceMap.Xml(menuRes).Root.Elements("item"))
                menu.Add(0, ResourceMap.Ref(A(e, "id")), 0, ResourceText.Resolve(A(e, "title")))
                    .SetCheckable(A(e, "checkable") == "true").SetChecked(A(e, "checked") == "true")
                    .SetEnabled(A(e, "enabled") != "false").SetVisible(A(e, "visible") != "false");
        }

        static string A(XElement e, string name) => (string)e.Attribute(LayoutInflater.AndroidNs + name);
    }
}

namespace Stubs
{
    using Android.Views;

    /// <summary>A plain menu: the items in the order added.</summary>
    public class Menu : IMenu
    {
        readonly List<MenuItem> _items = new List<MenuItem>();
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem FindItem(int id) => _items.Find(i => i.ItemId == id);
        /// <summary>
        /// The groupId and order arguments are ignored, so items stay in the order added, whereas
        /// Android's menus place items by their order value.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(itemId, title); _items.Add(i); return i; }
    }

    public sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title) { ItemId = itemId; TitleFormatted = new Java.Lang.String(title ?? ""); }
        public int ItemId { get; }
        public string Title => TitleFormatted?.ToString();
        public Java.Lang.ICharSequence TitleFormatted { get; private set; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence title) { TitleFormatted = title; return this; }
        public bool IsCheckable { get; private set; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public bool IsChecked { get; private set; }
        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
        public bool IsEnabled { get; private set; } = true;
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public bool IsVisible { get; private set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public override string ToString() => Title;
    }
}
