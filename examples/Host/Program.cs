// The start: does the Android host's part for the app on the device stand-in. It launches
// Activity_Main in DATA_FOLDER, prints the screen, then runs one command a line from standard input
// and prints what changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Views;
using Android.Widget;
using Stubs;

public static class Program
{
    /// <summary>
    /// Screen lines from the latest Print; a non-full Print reports the difference from these
    /// lines.
    /// </summary>
    static List<string> _last = new List<string>();

    static int Main(string[] args)
    {
        // With no data folder argument the host prints usage and exits with code 2.
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Host DATA_FOLDER");
            return 2;
        }

        // The first print is full, and it also fills `_last`, so later prints can show only the
        // changes.
        Launch(args[0]);
        Print(full: true);

        string line;
        // The loop ends at the end of input, when ReadLine returns null, or on "quit".
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            // Each command is echoed, so the transcript pairs every command with its output.
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try
            {
                // Run returns false when it has already printed its own answer (widget, html,
                // unknown command), so no screen diff follows. A thrown command is reported with
                // "!" and still falls through to Print.
                if (!Run(line)) continue;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
            // "screen" prints every line; every other command prints only the lines that were
            // added or removed.
            Print(full: line == "screen");
        }

        Device.Stop();
        return 0;
    }

    /// <summary>Launches the app as the device's launcher does, with its data folder.</summary>
    public static void Launch(string dataFolder)
    {
        Device.Start(dataFolder);
        Device.Launch(typeof(ruff.Activity_Main));
        // Pumps the looper before the first screen is read, so work queued during launch has run.
        Device.Looper.Pump(800);
    }

    /// <summary>Runs one command; false when it printed its own answer.</summary>
    public static bool Run(string line)
    {
        // The command is split at the first space only: "type a b" gives cmd "type" and arg "a b",
        // and "back" gives arg "".
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1);
        switch (cmd)
        {
            case "tap":
                // Actions go through Device.Looper.Run, so they run on the looper like real input
                // events.
                Device.Looper.Run(() => Device.Tap(Find(arg)));
                break;
            case "longtap":
                Device.Looper.Run(() => Device.LongTap(Find(arg)));
                break;
            case "type":
                // A literal backslash-n in the input becomes a newline: "type hi\n" types 'h', 'i'
                // and '\n', pumping 150 after each.
                foreach (char c in arg.Replace("\\n", "\n"))
                {
                    Device.Looper.Run(() => Device.Type(c));
                    Device.Looper.Pump(150);
                }
                break;
            case "key":
                // Any argument other than "del" sends Enter.
                Device.Looper.Run(() => Device.Key(arg == "del" ? Keycode.Del : Keycode.Enter));
                break;
            case "select":
                // "select 3 7" selects 3 to 7, and "select 5" uses 5 for both ends, which puts the
                // caret at 5. Non-numbers throw, and Main reports the error.
                var ab = arg.Split(' ').Select(int.Parse).ToArray();
                Device.Looper.Run(() => ((EditText)Device.Focused ?? ruff.Activity_Main.Instance().Content().Textarea()).SetSelection(ab[0], ab[ab.Length - 1]));
                break;
            case "focus":
                Device.Looper.Run(() => Find(arg).RequestFocus());
                break;
            case "menu":
                Device.Looper.Run(() => Device.ChooseMenuItem(ResourceMap.Id("id", arg)));
                break;
            case "dialog":
                // "positive" and "negative" choose their buttons; any other argument chooses the
                // neutral one.
                Device.Looper.Run(() => Device.TapDialogButton(arg == "positive" ? Android.App.DialogButtonType.Positive : arg == "negative" ? Android.App.DialogButtonType.Negative : Android.App.DialogButtonType.Neutral));
                break;
            case "keyboard":
                // Only "up" raises the keyboard; any other argument lowers it.
                Device.Looper.Run(() => Device.SetKeyboard(arg == "up"));
                break;
            case "panel":
                // The state is parsed before anything is queued, e.g. "panel expanded" gives
                // EXPANDED, so a bad name throws without touching the screen.
                var state = Com.Sothree.Slidinguppanel.SlidingUpPanelLayout.PanelState.ValueOf(arg.ToUpperInvariant());
                Device.Looper.Run(() => Device.DragPanel(ruff.Activity_Main.Instance().Content().SlidingPanel(), state));
                break;
            case "page":
                Device.Looper.Run(() => Device.Swipe(ruff.Activity_Main.Instance().ViewPager(), int.Parse(arg)));
                break;
            case "clip":
                Device.Looper.Run(() => Device.ClipboardText = arg);
                break;
            case "back":
                Device.Looper.Run(() => Device.Back());
                break;
            case "widget":
                // Pumps before updating the widgets and after printing one line per widget.
                Device.Looper.Pump(100);
                foreach (var w in Device.UpdateWidgets()) Console.WriteLine("  " + w);
                Device.Looper.Pump(300);
                return false;
            case "wait":
                // Waits for the given amount and skips the shared Pump(1000) below, then returns
                // true so the diff is printed.
                Device.Looper.Pump(int.Parse(arg));
                return true;
            case "html":
                Console.WriteLine(Html());
                return false;
            case "screen":
                // Does nothing itself; it takes the shared pump, and Main prints the full screen.
                break;
            default:
                Console.WriteLine("! unknown command: " + cmd);
                return false;
        }
        // Every action command pumps here before returning, so posted work has settled before the
        // diff is taken.
        Device.Looper.Pump(1000);
        return true;
    }

    /// <summary>The draft's HTML, in the form the app saves it.</summary>
    public static string Html()
    {
        return Device.Looper.Run(() => Android.Text.Html.ToHtml(new Android.Text.SpannableString(ruff.Activity_Main.Instance().Content().Textarea().EditableText)));
    }

    /// <summary>The nth visible view with that id name: "ID" or "ID#n".</summary>
    static View Find(string arg)
    {
        // "title" passes index 0 to Device.Find, and "title#2" passes 2.
        var parts = arg.Split('#');
        // Throws when no activity is on screen, e.g. after "back" has left the app.
        var root = Device.CurrentActivity?.Window.DecorView ?? throw new ArgumentException("no app on screen");
        var v = Device.Find(root, parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 0);
        if (v == null) throw new ArgumentException("no visible view " + arg);
        return v;
    }

    /// <summary>Prints the screen (full) or the lines that changed since the last print.</summary>
    static void Print(bool full)
    {
        var now = Device.Looper.Run(() => Screen());
        if (full)
        {
            foreach (var l in now) Console.WriteLine("  " + l);
        }
        else
        {
            // Except compares distinct lines as sets, so reordering or a change in how often a
            // repeated line appears is not shown.
            foreach (var l in _last.Except(now)) Console.WriteLine("- " + l);
            foreach (var l in now.Except(_last)) Console.WriteLine("+ " + l);
        }
        _last = now;
        // Toasts and sent intents are taken on every print, whether full or not.
        foreach (var t in Device.TakeToasts()) Console.WriteLine("toast: " + t);
        foreach (var i in Device.TakeSentIntents()) Console.WriteLine("intent: " + i);
    }

    public static List<string> Screen()
    {
        // With no activity, the screen is one line, "[home screen]".
        if (Device.CurrentActivity == null) return new List<string> { "[home screen]" };
        var lines = new List<string> { "[" + Device.CurrentActivity.GetType().Name + "]" };
        lines.AddRange(Device.Describe(Device.CurrentActivity.Window.DecorView));
        if (Device.Dialog != null) lines.AddRange(Device.Describe(Device.Dialog).Select(l => "dialog: " + l));
        if (Device.Popup != null)
            for (int i = 0; i < Device.Popup.Menu.Size(); i++)
            {
                var item = Device.Popup.Menu.GetItem(i);
                // Each popup item is printed as its id's resource name followed by its title in
                // quotes.
                lines.Add("popup: " + ResourceMap.Name(item.ItemId).name + " \"" + item.TitleFormatted + "\"");
            }
        return lines;
    }
}
