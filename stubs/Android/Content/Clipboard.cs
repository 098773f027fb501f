// Stand-in for Mono.Android's Android.Content.ClipboardManager, ClipData and ClipDescription: the device's one
// clipboard (Stubs.Device.Clipboard), shared with Xamarin.Essentials.Clipboard.
using System;
using Stubs;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get => Device.Clipboard; set => Device.Clipboard = value ?? throw new ArgumentNullException(nameof(value)); }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<Item> _items = new System.Collections.Generic.List<Item>();
        public ClipData(string label, string[] mimeTypes, Item item) { Description = new ClipDescription(label, mimeTypes); _items.Add(item); }

        public static ClipData NewPlainText(string label, string text) =>
            new ClipData(label, new[] { ClipDescription.MimetypeTextPlain }, new Item(text));
        public static ClipData NewHtmlText(string label, string text, string htmlText) =>
            new ClipData(label, new[] { ClipDescription.MimetypeTextHtml }, new Item(text, htmlText));

        public ClipDescription Description { get; }
        public int ItemCount => _items.Count;
        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public Item(string text, string htmlText) { Text = text; HtmlText = htmlText; }
            public string Text { get; }
            public string HtmlText { get; }
            public string CoerceToText(Context context) => Text ?? HtmlText ?? "";
        }
    }

    public class ClipDescription : Java.Lang.Object
    {
        public const string MimetypeTextPlain = "text/plain", MimetypeTextHtml = "text/html";
        readonly string[] _mimeTypes;
        public ClipDescription(string label, string[] mimeTypes) { Label = label; _mimeTypes = mimeTypes; }
        public string Label { get; }
        public bool HasMimeType(string mimeType) => Array.Exists(_mimeTypes, m => m == mimeType || (mimeType.EndsWith("/*") && m.StartsWith(mimeType.Substring(0, mimeType.Length - 1))));
    }
}
