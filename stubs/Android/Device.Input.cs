// Stand-in of the phone's screen and touch screen for the ValtaNex app: prints what is shown and turns command lines
// into taps, typing and keys. Not an Android API; the Launcher and the tests drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Gms.Maps;
using Android.Locations;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;

namespace Android.App
{
    public static partial class Device
    {
        const int WaitMillis = 20000;

        static readonly List<string> events = new List<string>();
        static string photo;
        static TextWriter display;

        sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }

        // Shows the first screen, then the one the app settles on, then runs each input line until `quit`.
        public static void Run(TextReader input, bool echo)
        {
            var output = display;
            var first = Screen();
            output.Write(first + Events());
            RunUntilIdle();
            var settled = Screen();
            if (settled != first)
            {
                output.Write(settled);
            }
            output.Write(Events());
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                if (echo)
                {
                    output.WriteLine("> " + line);
                }
                output.Write(Command(line));
                output.Flush();
            }
        }

        // One input line; returns what the screen shows once the app is idle again (or the command's error).
        public static string Command(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Action action;
            try
            {
                if (verb == "menu" && args.Length == 0)
                {
                    return MenuText();
                }
                if (verb == "wait")
                {
                    var text = Unquote(rest);
                    return Wait(text) ? Screen() + Events() : "error: \"" + text + "\" did not show within " + WaitMillis / 1000 + " s\n" + Screen() + Events();
                }
                action = Parse(verb, rest, args);
            }
            catch (CommandException e)
            {
                return "error: " + e.Message + "\n";
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
            {
                return "error: " + line + ": " + e.Message + "\n";
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            RunUntilIdle();
            return Screen() + Events();
        }

        static Action Parse(string verb, string rest, string[] args)
        {
            switch (verb)
            {
                case "tap":
                    return Tap(rest.StartsWith("\"", StringComparison.Ordinal) ? FindText(Unquote(rest)) : Find(args[0], args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0));
                case "type":
                    var field = Find<EditText>(args[0]);
                    var typed = Unquote(rest.Substring(args[0].Length).Trim());
                    // The typed text replaces the whole field in one assignment rather than
                    // arriving key by key as it would from a keyboard.
                    return () => field.Text = typed;
                case "done":
                    var editor = Find<TextView>(args[0]);
                    // Done is sent whatever action the field's IME options name, and with no key
                    // event, while Android's keyboard sends the field's own action.
                    return () => editor.OnEditorAction(ImeAction.Done);
                case "back":
                    var dialog = ShownDialogs().LastOrDefault();
                    var activity = TopActivity ?? throw new CommandException("no app on the screen");
                    return dialog != null ? dialog.OnBackPressed : activity.OnBackPressed;
                case "menu":
                    return MenuAction(args[0]);
                case "tab":
                    var tab = Find<TabLayout>(args[0]).Tabs[int.Parse(args[1], CultureInfo.InvariantCulture)];
                    return tab.Select;
                case "refresh":
                    return Find<SwipeRefreshLayout>(args[0]).PerformRefresh;
                case "seek":
                    var bar = Find<SeekBar>(args[0]);
                    var to = int.Parse(args[1], CultureInfo.InvariantCulture);
                    return () => bar.Drag(to);
                case "gps":
                    var lat = double.Parse(args[0], CultureInfo.InvariantCulture);
                    var lng = double.Parse(args[1], CultureInfo.InvariantCulture);
                    return () => LocationManager.Instance.Report(lat, lng);
                case "photo":
                    var file = System.IO.Path.GetFullPath(Unquote(rest));
                    if (!File.Exists(file))
                    {
                        throw new CommandException("no file " + file);
                    }
                    return () => photo = file;
                case "screen":
                    return () => { };
                default:
                    throw new CommandException("unknown command '" + verb + "' (tap, type, done, back, menu, tab, refresh, seek, gps, photo, wait, screen, quit)");
            }
        }

        static string Unquote(string text) => text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

        // Finger on a view: its own tap handler, else the nearest ancestor's (a list row), or the tab it belongs to.
        static Action Tap(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                var target = v;
                if (target.HasClickHandler || target is CompoundButton)
                {
                    // A disabled view fails the command with an error here, whereas on Android a
                    // touch on a disabled view is simply ignored.
                    if (!target.Enabled)
                    {
                        throw new CommandException(Name(target) + " is disabled");
                    }
                    return () => target.PerformClick();
                }
                var tab = ((target.Parent as View)?.Parent as TabLayout)?.Tabs.FirstOrDefault(t => t.TabView == target);
                if (tab != null)
                {
                    return tab.Select;
                }
            }
            throw new CommandException("nothing to tap at " + Name(view));
        }

        // The windows on the screen, the topmost first: dialogs, then the activity.
        static IEnumerable<View> Windows() => ShownDialogs().Reverse().Select(d => d.Window.ContentView).Append(TopActivity?.Window.ContentView);

        static IEnumerable<Dialog> ShownDialogs() => dialogs.Where(d => d.IsShowing && (!(d.Context is Activity owner) || owner == TopActivity)).ToArray();

        // The views a user can see, in screen order: visible ones, and of a pager only its current page.
        static IEnumerable<View> Shown(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return v;
            foreach (var child in Children(v))
            {
                foreach (var d in Shown(child))
                {
                    yield return d;
                }
            }
        }

        static IEnumerable<View> Children(View v)
        {
            if (v is ViewPager pager)
            {
                return pager.CurrentPageView == null ? Enumerable.Empty<View>() : new[] { pager.CurrentPageView };
            }
            var group = v as ViewGroup;
            if (group == null)
            {
                return Enumerable.Empty<View>();
            }
            var children = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList();
            if (children.Count > 1)
            {
                // Fragments stacked in one container (MainActivity adds each screen over the last): only the top one shows.
                var fragments = FragmentViews();
                var top = children.FindLastIndex(c => c.Visibility == ViewStates.Visible && fragments.Contains(c));
                children = children.Where((c, i) => i >= top || !fragments.Contains(c)).ToList();
            }
            return children;
        }

        static HashSet<View> FragmentViews()
        {
            var views = new HashSet<View>();
            void Add(Android.Support.V4.App.FragmentManager manager)
            {
                foreach (var f in manager?.Added ?? new List<Android.Support.V4.App.Fragment>())
                {
                    views.Add(f.View);
                    Add(f.ChildManagerOrNull);
                }
            }
            Add((TopActivity as FragmentActivity)?.SupportFragmentManager);
            views.UnionWith(TopActivity?.FragmentManager.Fragments.Select(f => f.View) ?? Enumerable.Empty<View>());
            return views;
        }

        static View Find(string id, int n)
        {
            var found = Windows().SelectMany(Shown).Where(v => Resources.IdName(v.Id) == id).ToList();
            if (n >= found.Count)
            {
                throw new CommandException(found.Count == 0 ? "no " + id + " on the screen" : "only " + found.Count + " " + id + " on the screen");
            }
            return found[n];
        }

        static T Find<T>(string id) where T : View => Find(id, 0) as T ?? throw new CommandException(id + " is not a " + typeof(T).Name);

        static View FindText(string text) => Windows().SelectMany(Shown).FirstOrDefault(v => (v as TextView)?.Text.Trim() == text) ?? throw new CommandException("no \"" + text + "\" on the screen");

        static bool Wait(string text)
        {
            var end = Now + WaitMillis;
            do
            {
                RunUntilIdle(200);
                if (Screen().Contains(text) || Windows().SelectMany(Shown).Any(v => (v as TextView)?.Text.Contains(text) == true))
                {
                    return true;
                }
            }
            while (Now < end);
            return false;
        }

        internal static void Note(string line) => events.Add(line);

        static string Events()
        {
            var text = string.Concat(events.Select(e => e + "\n"));
            events.Clear();
            return text;
        }

        // The options menu as the action bar shows it; built on first use after each InvalidateOptionsMenu.
        static IMenu OptionsMenu(Activity activity)
        {
            if (activity.OptionsMenu == null)
            {
                var menu = new Menu();
                activity.OptionsMenu = menu;
                try
                {
                    activity.OnCreateOptionsMenu(menu);
                    (activity as FragmentActivity)?.DispatchCreateOptionsMenu(menu);
                }
                catch (Exception e)
                {
                    Crash(e);
                }
            }
            return activity.OptionsMenu;
        }

        static bool HomeAsUp(Activity activity) => (activity as AppCompatActivity)?.SupportActionBar?.HomeAsUp == true;

        static IEnumerable<IMenuItem> MenuItems(Activity activity)
        {
            var menu = OptionsMenu(activity);
            var items = Enumerable.Range(0, menu.Size()).Select(menu.GetItem);
            // The up arrow that Android draws in the action bar is listed here as a menu item with
            // the Home id, so `menu home` can press it like the other items.
            return HomeAsUp(activity) ? items.Prepend(new MenuItem(Android.Resource.Id.Home) { Title = "←" }) : items;
        }

        static string MenuText()
        {
            var activity = TopActivity ?? throw new CommandException("no app on the screen");
            var text = new StringBuilder("menu of " + activity.GetType().Name + "\n");
            foreach (var item in MenuItems(activity))
            {
                text.Append("  ").Append(item.ItemId == Android.Resource.Id.Home ? "home" : Resources.IdName(item.ItemId) ?? "-").Append(" \"").Append(item.TitleFormatted).Append("\"\n");
            }
            return text + Events();
        }

        static Action MenuAction(string id)
        {
            var activity = TopActivity ?? throw new CommandException("no app on the screen");
            var item = MenuItems(activity).FirstOrDefault(i => (i.ItemId == Android.Resource.Id.Home ? "home" : Resources.IdName(i.ItemId)) == id)
                ?? throw new CommandException("no menu item " + id);
            return () =>
            {
                if (!activity.OnOptionsItemSelected(item))
                {
                    (activity as FragmentActivity)?.DispatchOptionsItemSelected(item);
                }
            };
        }

        // The screen: the top activity, its dialogs and the HUD, one visible view a line.
        public static string Screen()
        {
            var activity = TopActivity;
            if (activity == null)
            {
                return "(no activity: the app is closed)\n";
            }
            var text = new StringBuilder(activity.GetType().Name + "\n");
            Print(text, activity.Window.ContentView, 1, activity, "");
            foreach (var dialog in ShownDialogs())
            {
                var owner = activity.FragmentManager.Fragments.OfType<DialogFragment>().FirstOrDefault(f => f.Dialog == dialog);
                text.Append("  dialog ").Append((owner ?? (object)dialog).GetType().Name).Append('\n');
                Print(text, dialog.Window.ContentView, 2, activity, "");
            }
            var hud = AndroidHUD.AndHUD.Shared;
            if (hud.IsShowing)
            {
                text.Append("  HUD ").Append(Quote(hud.Status)).Append(hud.IsSuccess ? " ✓" : "").Append('\n');
            }
            return text.ToString();
        }

        static void Print(StringBuilder text, View v, int depth, Activity activity, string prefix)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                return;
            }
            var id = Resources.IdName(v.Id);
            var detail = Detail(v, activity);
            if (prefix.Length > 0 && id == null && detail.Length == 0)
            {
                // A list row that shows one line: on that line, with the row's tap mark.
                var inner = new StringBuilder();
                foreach (var child in Children(v))
                {
                    Print(inner, child, 0, activity, "");
                }
                if (inner.ToString().Count(c => c == '\n') == 1 && !inner.ToString().StartsWith(" ", StringComparison.Ordinal))
                {
                    text.Append(' ', depth * 2).Append(prefix).Append(inner.ToString().TrimEnd('\n')).Append(v.HasClickHandler ? " *" : "").Append('\n');
                    return;
                }
            }
            var show = prefix.Length > 0 || id != null || detail.Length > 0 || v.HasClickHandler;
            if (show)
            {
                text.Append(' ', depth * 2).Append(prefix).Append(id == null ? "" : id + " ").Append(v.GetType().Name).Append(detail)
                    .Append(v.HasClickHandler ? " *" : "").Append(v.Enabled ? "" : " (disabled)").Append('\n');
                depth++;
            }
            if (v is RecyclerView list)
            {
                for (int i = 0; i < list.Holders.Count; i++)
                {
                    Print(text, list.Holders[i].ItemView, depth, activity, "#" + i + " ");
                }
            }
            else if (!(v is TabLayout))
            {
                foreach (var child in Children(v))
                {
                    Print(text, child, depth, activity, "");
                }
            }
        }

        static string Detail(View v, Activity activity)
        {
            switch (v)
            {
                case CompoundButton check:
                    return (check.Checked ? " [x]" : " [ ]") + (check.Text.Length > 0 ? " " + Quote(check.Text) : "");
                case EditText edit:
                    return " " + Quote(edit.Text) + (string.IsNullOrEmpty(edit.Hint) ? "" : " hint " + Quote(edit.Hint));
                case TextView label:
                    return (label.Text.Length > 0 ? " " + Quote(label.Text) : "") + string.Concat(label.CompoundDrawables.Where(d => d != null).Select(d => " " + d));
                case ImageView image when image.Drawable is Android.Graphics.Drawables.BitmapDrawable bitmap && bitmap.Source == null && bitmap.Bitmap != null:
                    return " bitmap " + bitmap.Bitmap.Width + "x" + bitmap.Bitmap.Height;
                case ImageView image when image.Drawable is Android.Graphics.Drawables.ClipDrawable clip:
                    return " " + ImageName(clip.ToString()) + " level " + clip.Level;
                case ImageView image:
                    return image.Drawable == null ? "" : " " + ImageName(image.Drawable.ToString());
                case Toolbar toolbar when (activity as AppCompatActivity)?.SupportActionBar?.Toolbar == toolbar:
                    var bar = ((AppCompatActivity)activity).SupportActionBar;
                    var title = bar.ShowTitle ? " " + Quote(Resources.Label(activity.GetType().GetCustomAttribute<ActivityAttribute>()?.Label) ?? "") : "";
                    var items = MenuItems(activity).Select(i => "[" + i.TitleFormatted + "]");
                    return title + (items.Any() ? " " + string.Join(" ", items) : "");
                case TabLayout tabs:
                    return " tabs: " + string.Join(" | ", tabs.Tabs.Select(t =>
                    {
                        var name = string.IsNullOrEmpty(t.Text) ? (t.Position + 1).ToString(CultureInfo.InvariantCulture) : t.Text;
                        return t.Position == tabs.SelectedTabPosition ? "[" + name + "]" : name;
                    }));
                case RecyclerView list:
                    return " (" + list.Holders.Count + " rows)";
                case SwipeRefreshLayout refresh:
                    return refresh.Refreshing ? " (refreshing)" : "";
                case WebView web:
                    return web.Url == null ? "" : " " + web.Url;
                case MapView map:
                    return " (" + map.Map.Markers.Count + " markers)";
                default:
                    return "";
            }
        }

        static string Name(View v) => Resources.IdName(v.Id) ?? v.GetType().Name;

        static string ImageName(string source) => System.IO.Path.IsPathRooted(source) ? System.IO.Path.GetFileName(source) : source;

        static string Quote(string text)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", " / ");
            return "\"" + (text.Length > 80 ? text.Substring(0, 79) + "…" : text) + "\"";
        }
    }
}
