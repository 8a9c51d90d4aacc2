// Stand-in for the phone's screen and touch input (what Xamarin.Forms.Platform.Android draws and
// what the user does on it). After each input it gives the page on top as text: title, labels,
// the elements one can act on (named by AutomationId or visible text), list rows with their
// index, the open alert or action sheet, loading messages, toasts and started intents.
// Input, one command a line: tap X · type X TEXT · pick X N · toggle X · answer B · file PATH ·
// post X TEXT · back · wait SECONDS · screen · quit (X in quotes when `type`/`post` need spaces).
// What can be acted on inside list row N is also named "[N] X".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        private sealed class Target
        {
            public string Verb;
            public string[] Names;
            public Action<string> Act;
        }

        private static readonly object Subscriber = new object();
        private static readonly List<object> Dialogs = new List<object>();
        private static readonly List<string> Notes = new List<string>();
        private static readonly List<Target> Targets = new List<Target>();
        private static readonly Dictionary<string, int> Counts = new Dictionary<string, int>();
        private static List<Page> _shown = new List<Page>();
        private static StringBuilder _out;
        private static string _loading;
        private static string _row;
        private static TaskCompletionSource<string> _picker;
        private static (Activity Activity, int Code)? _forResult;

        static Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (_, alert) => OnMain(() => Dialogs.Add(alert)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (_, sheet) => OnMain(() => Dialogs.Add(sheet)));
            MessagingCenter.Subscribe<object, string>(Subscriber, "Toast", (_, text) => Note("toast: " + text));
            MessagingCenter.Subscribe<object, string>(Subscriber, "ShowLoading", (_, title) => OnMain(() => _loading = title));
            MessagingCenter.Subscribe<object, string>(Subscriber, "HideLoading", (_, __) => OnMain(() => _loading = null));
            MessagingCenter.Subscribe<object, TaskCompletionSource<string>>(Subscriber, "PickFile", (_, picker) => OnMain(() => { _picker = picker; Notes.Add("file picker open"); }));
        }

        /// <summary>The screen as the last command left it.</summary>
        public static string Text { get; private set; }

        private static Activity Activity => Forms.Context as Activity;
        private static bool Closed => Activity?.IsFinishing == true;
        private static bool Waiting => _picker != null || _forResult != null;
        private static Page TopPage => Application.Current?.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;

        /// <summary>
        /// Reads commands from standard input until `quit` or its end, printing the screen after each
        /// to standard output; what the app writes to the console goes to standard error (logcat).
        /// </summary>
        public static void Run()
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            screen.Write(Execute("screen"));
            while (!Closed)
            {
                var read = Task.Run(Console.In.ReadLine);
                while (!read.IsCompleted) MainQueue.Current.RunOne(TimeSpan.FromMilliseconds(50));
                if (read.Result == null) return;
                if (Console.IsInputRedirected) screen.WriteLine("> " + read.Result);
                screen.Write(Execute(read.Result));
            }
        }

        /// <summary>
        /// Carries out one command on the main thread (the one that called Forms.Init) once the app
        /// has settled, lets it settle again, and returns the screen.
        /// </summary>
        public static string Execute(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            Settle();
            MainQueue.Guard(() => Do(parts[0], parts.Length > 1 ? parts[1].Trim() : ""));
            Settle();
            return Text = Render() + Overlays();
        }

        private static void Settle()
        {
            do MainQueue.Current.RunUntilQuiet(); while (UpdateShown());
        }

        // A new activity: nothing of the last one stays on the screen.
        internal static void Clear()
        {
            Dialogs.Clear();
            Notes.Clear();
            _shown.Clear();
            (_loading, _picker, _forResult) = (null, null, null);
        }

        internal static void Load(Application application)
        {
            Application.Current = application;
            // The activity starts once OnCreate has returned.
            Device.BeginInvokeOnMainThread(application.SendStart);
        }

        internal static void Note(string line) => OnMain(() => Notes.Add(line));

        // The system's permission dialog, which the user allows (on the main thread, maybe before Forms.Init).
        internal static void Asked(string[] permissions) => Notes.Add("permissions asked and allowed: " + string.Join(", ", permissions.Select(p => p.Split('.').Last())));

        internal static void Start(Intent intent) => Note("intent: " + intent);

        internal static void StartForResult(Activity activity, Intent intent, int requestCode)
        {
            Start(intent);
            _forResult = (activity, requestCode);
        }

        private static void OnMain(Action action)
        {
            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(action);
            else action();
        }

        private static void Do(string verb, string rest)
        {
            Match m;
            switch (verb)
            {
                case "": case "screen": break;
                case "wait" when double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    MainQueue.Current.RunFor(TimeSpan.FromSeconds(seconds)); break;
                case "answer": Answer(rest); break;
                case "file": ReturnFile(rest); break;
                case "back": Back(); break;
                case "quit": Activity?.Finish(); break;
                case "tap": case "toggle": Act(verb, rest.Trim('"'), null); break;
                case "pick" when (m = Regex.Match(rest, "^\"?(.*?)\"?\\s+(\\d+)$")).Success: Act(verb, m.Groups[1].Value, m.Groups[2].Value); break;
                case "type": case "post":
                    m = Regex.Match(rest, "^(\"([^\"]*)\"|(\\S+))\\s*(.*)$");
                    Act(verb, m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value, m.Groups[4].Value); break;
                default: Notes.Add("unknown command: " + verb + " " + rest); break;
            }
        }

        private static void Act(string verb, string name, string arg)
        {
            if (Dialogs.Count > 0 || Waiting)
            {
                Notes.Add("a dialog is open: answer it or go back");
                return;
            }
            Render();
            var target = Targets.FirstOrDefault(t => t.Verb == verb && t.Names.Contains(name, StringComparer.OrdinalIgnoreCase));
            if (target != null) target.Act(arg);
            else Notes.Add($"nothing to {verb} named {name}");
        }

        private static void Answer(string button)
        {
            bool Is(string choice) => string.Equals(choice, button, StringComparison.OrdinalIgnoreCase);
            switch (Dialogs.FirstOrDefault())
            {
                case AlertArguments alert when Is(alert.Accept) || Is(alert.Cancel):
                    Dialogs.RemoveAt(0);
                    alert.SetResult(Is(alert.Accept));
                    break;
                case ActionSheetArguments sheet when Choices(sheet).FirstOrDefault(Is) is string choice:
                    Dialogs.RemoveAt(0);
                    sheet.SetResult(choice);
                    break;
                default: Notes.Add("no such answer: " + button); break;
            }
        }

        // What the file picker hands back: the path, or null when it is left with back.
        private static void ReturnFile(string path)
        {
            var (picker, forResult) = (_picker, _forResult);
            (_picker, _forResult) = (null, null);
            if (picker != null) picker.SetResult(path);
            else if (forResult is var (activity, code))
                activity.OnActivityResult(code, path != null ? Result.Ok : Result.Canceled,
                    path != null ? new Intent { Data = global::Android.Net.Uri.FromFile(new Java.IO.File(path)) } : null);
            else Notes.Add("no file picker is open");
        }

        // The hardware back button: closes a dialog or the picker, the menu, then pops a page;
        // at the root the activity finishes.
        private static void Back()
        {
            if (Dialogs.FirstOrDefault() is object dialog)
            {
                Dialogs.RemoveAt(0);
                (dialog as AlertArguments)?.SetResult(false);
                (dialog as ActionSheetArguments)?.SetResult(null);
            }
            else if (Waiting) ReturnFile(null);
            else if (TopPage is FlyoutPage { IsPresented: true } flyout) flyout.IsPresented = false;
            else if (TopPage is Page top && !top.SendBackButtonPressed())
            {
                if (Application.Current.NavigationProxy.ModalStack.Count > 0) Application.Current.MainPage.Navigation.PopModalAsync();
                else Activity?.Finish();
            }
        }

        // Pages coming into view get Appearing and those leaving Disappearing, as the platform sends them.
        private static bool UpdateShown()
        {
            var shown = new List<Page>();
            if (!Closed) Collect(TopPage, shown);
            var changed = !shown.SequenceEqual(_shown);
            foreach (var page in _shown.Except(shown).Reverse()) MainQueue.Guard(page.SendDisappearing);
            foreach (var page in shown.Except(_shown))
            {
                // A page drawn by the platform sends its alerts instead of keeping them pending.
                page.IsPlatformEnabled = true;
                MainQueue.Guard(page.SendAppearing);
            }
            _shown = shown;
            return changed;
        }

        private static void Collect(Page page, List<Page> pages)
        {
            if (page == null) return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, pages);
                Collect(flyout.Detail, pages);
            }
            if (page is NavigationPage navigation) Collect(navigation.CurrentPage, pages);
        }

        private static string Render()
        {
            _out = new StringBuilder();
            Targets.Clear();
            Counts.Clear();
            if (Closed) Line("app closed");
            else if (TopPage != null) Show(TopPage, "");
            return _out.ToString();
        }

        private static string Overlays()
        {
            _out = new StringBuilder();
            switch (Dialogs.FirstOrDefault())
            {
                case AlertArguments alert: Line($"alert: {alert.Title}: {alert.Message} " + Buttons(alert.Accept, alert.Cancel)); break;
                case ActionSheetArguments sheet: Line($"sheet: {sheet.Title} " + Buttons(Choices(sheet).ToArray())); break;
            }
            if (_loading != null) Line("loading: " + _loading);
            if (Waiting) Line("file picker open (file PATH, or back)");
            Notes.ForEach(Line);
            Notes.Clear();
            return _out.ToString();
        }

        private static IEnumerable<string> Choices(ActionSheetArguments sheet) =>
            new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(b => b != null);

        private static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]"));

        private static void Line(string line) => _out.Append(line).Append('\n');

        private static void Show(Page page, string mark)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    Show(flyout.Flyout, "menu: ");
                    Show(flyout.Detail, mark);
                    return;
                case NavigationPage navigation:
                    Show(navigation.CurrentPage, mark);
                    return;
            }
            Line($"== {mark}{page.Title} ==" + (Activity?.RequestedOrientation == ScreenOrientation.Landscape ? " (landscape)" : ""));
            for (Element e = page; e is Page p; e = e.Parent)
                foreach (var item in p.ToolbarItems) Add("", "toolbar", "tap", item, item.Text, null, _ => ((IMenuItemController)item).Activate());
            if (page.IsBusy) Line("busy");
            foreach (var child in page.LogicalChildren) Walk(child, "", false);
        }

        // One element; `inside` a tap target or a list row, labels are already in its line.
        private static void Walk(Element e, string indent, bool inside)
        {
            if (e is VisualElement visual && !visual.IsVisible) return;
            switch (e)
            {
                case Label label when !label.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    if (!inside && TextOf(label) != null) Line(indent + TextOf(label));
                    return;
                case Button button: Add(indent, "button", "tap", button, button.Text, null, _ => button.SendClicked()); return;
                case Entry entry: Add(indent, "entry", "type", entry, entry.Placeholder, $"\"{entry.Text}\"", text => { entry.Text = text; entry.SendCompleted(); }); return;
                case Switch toggle: Add(indent, "switch", "toggle", toggle, null, toggle.IsToggled ? "on" : "off", _ => toggle.IsToggled = !toggle.IsToggled); return;
                case CheckBox check: Add(indent, "check", "toggle", check, null, check.IsChecked ? "on" : "off", _ => check.IsChecked = !check.IsChecked); return;
                case Picker picker:
                    Add(indent, "picker", "pick", picker, picker.Title, string.Join(" ", picker.Items.Select((item, i) => (i == picker.SelectedIndex ? "*" : "") + $"[{i}] {item}")),
                        n => picker.SelectedIndex = int.Parse(n));
                    return;
                case Slider slider: Add(indent, "slider", "type", slider, null, slider.Value.ToString(CultureInfo.InvariantCulture), text => slider.Value = double.Parse(text, CultureInfo.InvariantCulture)); return;
                case ProgressBar progress: Line(indent + $"progress: {progress.Progress * 100:0}%"); return;
                case ActivityIndicator activity:
                    if (activity.IsRunning) Line(indent + "busy");
                    return;
                case ListView list: Rows(list, indent); return;
                case Image image when image.Source != null: Line(indent + "image: " + SourceName(image.Source)); break;
            }
            // A web view (contract: a string Uri and InvokeAction(string), which runs what the page posts).
            var uri = e.GetType().GetProperty("Uri");
            var invoke = e.GetType().GetMethod("InvokeAction", new[] { typeof(string) });
            if (uri != null && invoke != null)
            {
                Add(indent, "web", "post", e, null, uri.GetValue(e) as string, text => invoke.Invoke(e, new object[] { text }));
                return;
            }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
            {
                var texts = Texts(view).ToArray();
                Add(indent, "tap", "tap", view, string.Join(" | ", texts), null, _ => taps.ForEach(t => t.SendTapped(view)), texts);
                (indent, inside) = (indent + "  ", true);
            }
            foreach (var child in e.LogicalChildren) Walk(child, indent, inside);
        }

        private static void Rows(ListView list, string indent)
        {
            var cells = list.TemplatedItems;
            Add(indent, "list", "pick", list, null, null, n =>
            {
                if (int.Parse(n) < cells.Count) list.NotifyRowTapped(int.Parse(n), cells[int.Parse(n)]);
                else Notes.Add("no row " + n);
            });
            for (var i = 0; i < cells.Count; i++)
            {
                var (cell, row) = (cells[i], i);
                var texts = (cell is TextCell text ? new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t))
                    : cell is ViewCell { View: { } content } ? Texts(content) : Enumerable.Empty<string>()).ToArray();
                var selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext) ? " (selected)" : "";
                Add(indent + "  ", $"[{i}]", "tap", cell, string.Join(" | ", texts) + selected, null, _ => list.NotifyRowTapped(row, cell), texts);
                _row = $"[{i}] ";
                if (cell is ViewCell { View: { } view }) Walk(view, indent + "    ", true);
                _row = null;
            }
        }

        // A line for an element one can act on, named by its text, else its AutomationId, else kind
        // and number; the command finds it by any of its names.
        private static void Add(string indent, string kind, string verb, Element element, string text, string value, Action<string> act, params string[] texts)
        {
            Counts[kind] = Counts.TryGetValue(kind, out var n) ? n + 1 : 1;
            var id = string.IsNullOrEmpty(element.AutomationId) ? null : element.AutomationId;
            var key = string.IsNullOrEmpty(text) ? id ?? kind + Counts[kind] : text;
            var enabled = element is VisualElement v ? v.IsEnabled : element is MenuItem m ? m.IsEnabled : !(element is Cell c) || c.IsEnabled;
            Line($"{indent}{kind} {key}" + (value != null ? ": " + value : "") + (id != null && id != key ? " #" + id : "") + (enabled ? "" : " (disabled)"));
            Targets.Add(new Target
            {
                Verb = verb,
                Names = texts.Append(key).Append(id).Where(s => s != null).SelectMany(s => _row == null ? new[] { s } : new[] { s, _row + s }).ToArray(),
                Act = enabled ? act : _ => Notes.Add("disabled: " + key)
            });
        }

        private static IEnumerable<string> Texts(Element e) =>
            e is VisualElement v && !v.IsVisible ? Enumerable.Empty<string>()
            : e is Label label ? new[] { TextOf(label) }.Where(t => t != null)
            : e.LogicalChildren.SelectMany(Texts);

        private static string TextOf(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            // Icon-font glyphs (private use characters) show as a dot.
            return string.IsNullOrEmpty(text) ? null : Regex.Replace(text.Replace("\r", "").Replace("\n", " / "), "[\uE000-\uF8FF]", "•");
        }

        private static string SourceName(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source.GetType().Name;
    }
}
