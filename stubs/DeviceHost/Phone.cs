// Stands in for the Android phone the app runs on: it starts the app as Android does (see AppWiring), then
// shows the current screen as numbered text and carries out what the user does on it: typing, picking,
// toggling, tapping, pull to refresh, the back button, the flyout menu, alerts and action sheets, drawing,
// and the push messages and tokens that Firebase would deliver.
using System.Globalization;
using System.Reflection;
using System.Text;
using CommunityToolkit.Maui.Views;
using DorraNor.Bindings;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace DeviceHost;

public class Phone
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public UiLoop Loop { get; } = new();
    public string DataFolder { get; private set; }
    /// <summary>Where the device is: "lat,lon" (setting DEVICEHOST_LOCATION).</summary>
    public string Location { get; set; } = Environment.GetEnvironmentVariable("DEVICEHOST_LOCATION") ?? "-33.8688,151.2093";
    public Window Window { get; private set; }
    /// <summary>What the device showed besides the screen (links, maps, numbers it would open, notifications).</summary>
    public List<string> Said { get; } = [];
    public Action<string> Output { get; set; } = text => Console.WriteLine("[device] " + text);

    /// <summary>Starts the app as Android would.</summary>
    public static async Task<Phone> Start(string dataFolder = null)
    {
        var phone = new Phone { DataFolder = Path.GetFullPath(dataFolder ?? Environment.GetEnvironmentVariable("DEVICEHOST_DATA") ?? "devicehost-data") };
        Directory.CreateDirectory(phone.DataFolder);
        phone.Loop.Crashed = e => phone.Say($"unhandled exception on the UI thread (Android would close the app): {e}");
        PlatformServices.Install(phone);
        await phone.Loop.Run(phone.Launch);
        await phone.Settle();
        await Task.Run(() => AppWiring.FirstToken(phone));
        await phone.Settle();
        phone.Render();
        return phone;
    }

    void Launch()
    {
        var platformApp = AppWiring.CreateApplication(this);
        // Android gives the app and its window handlers with a MauiContext: pages made by MAUI (ShellContent,
        // routes) take their services from it.
        var context = new MauiContext(platformApp.Services);
        platformApp.Application.Handler = new ContextHandler(context);
        AppWiring.Activity("OnCreate");
        Window = (Window)platformApp.Application.CreateWindow(new ActivationState(context));
        Window.Handler = new ContextHandler(context);
        IWindow window = Window;
        window.Created();
        AppWiring.Activity("OnStart");
        window.Resumed();
        window.Activated();
    }

    sealed class ContextHandler(IMauiContext context) : IElementHandler
    {
        public IMauiContext MauiContext => context;
        public IElement VirtualView { get; private set; }
        public object PlatformView => null;
        public void SetMauiContext(IMauiContext mauiContext) { }
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object args = null) { }
        public void DisconnectHandler() => VirtualView = null;
    }

    /// <summary>Waits until the app is idle or waits on the user; pages that came on screen meanwhile are enabled.</summary>
    public async Task Settle()
    {
        do await Loop.Settle(() => Pending != null);
        while (await Loop.Run(EnablePages));
    }

    internal void Say(string text)
    {
        lock (Said) Said.Add(text);
        Output?.Invoke(text);
    }

    #region Questions: alerts, action sheets, prompts, file paths

    public sealed record Question(string Text, IReadOnlyList<string> Options, Action<string> Answer);
    readonly List<Question> questions = [];

    /// <summary>The alert, action sheet or request the app waits on, or null.</summary>
    public Question Pending { get { lock (questions) return questions.FirstOrDefault(); } }

    /// <summary>Asks the user; options null means free text. The answer is null when cancelled (back).</summary>
    internal Task<string> Ask(string text, IReadOnlyList<string> options)
    {
        var answered = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (questions) questions.Add(new Question(text, options, a => answered.TrySetResult(a)));
        return answered.Task;
    }

    void Answer(string answer)
    {
        var question = Pending ?? throw new InvalidOperationException("nothing to answer");
        if (answer != null && question.Options != null)
        {
            var option = question.Options.FirstOrDefault(o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase));
            if (option == null && int.TryParse(answer, out int n) && n >= 1 && n <= question.Options.Count) option = question.Options[n - 1];
            answer = option ?? throw new ArgumentException($"'{answer}' is not one of: {string.Join(" | ", question.Options)}");
        }
        lock (questions) questions.Remove(question);
        question.Answer(answer);
    }

    class AlertSubscription : DispatchProxy
    {
        Phone device;

        public static object Create(Phone device)
        {
            var type = typeof(Page).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription")!;
            var proxy = DispatchProxy.Create(type, typeof(AlertSubscription));
            ((AlertSubscription)proxy).device = device;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (args[1])
            {
                case AlertArguments a:
                    string[] buttons = a.Accept == null ? [a.Cancel] : [a.Accept, a.Cancel];
                    _ = device.Ask($"ALERT {a.Title}: {a.Message}", buttons).ContinueWith(t => a.SetResult(t.Result != null && t.Result == a.Accept));
                    break;
                case ActionSheetArguments s:
                    var options = s.Buttons.Concat([s.Destruction, s.Cancel]).Where(b => b != null).ToList();
                    _ = device.Ask($"ACTION SHEET {s.Title}", options).ContinueWith(t => s.SetResult(t.Result ?? s.Cancel));
                    break;
            }
            return null;
        }
    }

    #endregion

    #region The screen

    readonly List<Element> targets = [];

    public Page CurrentPage => Loop.IsUiThread ? Top() : Loop.Run(Top).GetAwaiter().GetResult();

    // A ShellContent's page is made when it is first shown.
    Page Top() => Window.Page is Shell shell
        ? shell.CurrentPage ?? ((IShellContentController)shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent() ?? shell
        : Window.Page;

    /// <summary>The pages on screen are platform-enabled, as their handlers would make them (alerts wait for it);
    /// what a page asked for before that (an alert) is delivered then, as a handler made at once would have let it.
    /// Alerts and action sheets go to the window's AlertManager subscription, which the platform provides
    /// (MAUI drops it when the window's page changes). True when something changed.</summary>
    bool EnablePages()
    {
        bool changed = false;
        var alertManager = typeof(Window).GetProperty("AlertManager", Any)!.GetValue(Window);
        var subscription = alertManager.GetType().GetField("_subscription", Any)!;
        if (subscription.GetValue(alertManager) is not AlertSubscription) subscription.SetValue(alertManager, AlertSubscription.Create(this));
        var property = typeof(VisualElement).GetProperty("IsPlatformEnabled", Any)!;
        for (Element e = Top(); e != null; e = e.Parent)
            if (e is Page page && !(bool)property.GetValue(page)!)
            {
                property.SetValue(page, true);
                typeof(Page).GetMethod("FlushPendingActions", Any)!.Invoke(page, [page, EventArgs.Empty]);
                changed = true;
            }
        return changed;
    }

    /// <summary>The screen as last rendered; Start and each command render it, and commands use its numbers.</summary>
    public string Screen { get; private set; }

    public string Render() => Screen = Loop.IsUiThread ? RenderNow() : Loop.Run(RenderNow).GetAwaiter().GetResult();

    /// <summary>The number of the first usable element whose line on the screen holds text.</summary>
    public int Find(string text) => Screen.Split('\n').Select(l => l.Trim().Split(". ", 2)).FirstOrDefault(p => p.Length == 2 && int.TryParse(p[0], out _)
        && p[1].Contains(text, StringComparison.OrdinalIgnoreCase)) is { } found ? int.Parse(found[0]) : throw new ArgumentException($"'{text}' is not on the screen");

    string RenderNow()
    {
        EnablePages();
        targets.Clear();
        var page = Top();
        var text = new StringBuilder($"== {page.Title ?? page.GetType().Name} ==");
        if (Window.Page is Shell shell)
            text.AppendLine($" colour {ShellColour(page)}").AppendLine("flyout: " + string.Join(" | ", FlyoutItems(shell).Select(Title)));
        else text.AppendLine();
        Walk(page is ContentPage content ? content.Content : page, text, "", false);
        if (Pending is { } question)
            text.AppendLine($"?? {question.Text}" + (question.Options == null ? "" : "  answer: " + string.Join(" | ", question.Options.Select((o, i) => $"{i + 1}) {o}"))));
        return text.ToString();
    }

    int Number(Element target) { targets.Add(target); return targets.Count; }

    void Walk(Element e, StringBuilder text, string indent, bool interactiveOnly)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        var (line, numbered, inside) = Describe(e);
        if (line != null && (numbered || !interactiveOnly))
            text.AppendLine(indent + (numbered ? $"{Number(e)}. " : "") + line
                + (e is VisualElement { IsEnabled: false } ? " (disabled)" : ""));
        if (!inside) return;
        if (e is ItemsView or ListView)
        {
            Rows(e, text, indent + "  ");
            return;
        }
        // A tap target shows its texts on its own line; inside it only what can be used is listed.
        bool tappable = numbered && e is View;
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            Walk(child, text, indent + (tappable ? "  " : ""), interactiveOnly || tappable);
    }

    static bool HasTap(Element e) => e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    /// <summary>The line for an element, whether it gets a number, and whether to look inside it.</summary>
    (string Line, bool Numbered, bool Inside) Describe(Element e)
    {
        switch (e)
        {
            case Label label:
                var labelText = label.FormattedText?.ToString() ?? label.Text;
                return (HasTap(label) ? "[tap] " + labelText : string.IsNullOrEmpty(labelText) ? null : labelText, HasTap(label), false);
            case Entry entry:
                return ($"entry \"{entry.Placeholder}\": {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", true, false);
            case Editor editor: return ($"editor \"{editor.Placeholder}\": {editor.Text}", true, false);
            case SearchBar search: return ($"search \"{search.Placeholder}\": {search.Text}", true, false);
            case Picker picker:
                IPicker items = picker;
                var options = Enumerable.Range(0, items.GetCount()).Select(items.GetItem);
                return ($"picker {picker.Title}: {(picker.SelectedIndex >= 0 ? items.GetItem(picker.SelectedIndex) : "")}  [{string.Join(" | ", options)}]", true, false);
            // The app's extended pickers' handlers show empty text while they hold no value.
            case DatePicker date: return ($"date: {(date is ExtendedDatePicker { NullableDate: null } ? "" : $"{date.Date:yyyy-MM-dd}")}", true, false);
            case TimePicker time: return ($"time: {(time is ExtendedTimePicker { NullableTime: null } ? "" : $"{time.Time:hh\\:mm}")}", true, false);
            case Switch toggle: return ($"switch: {(toggle.IsToggled ? "on" : "off")}", true, false);
            case CheckBox check: return ($"checkbox: [{(check.IsChecked ? "x" : " ")}]", true, false);
            case RadioButton radio: return ($"radio ({(radio.IsChecked ? "o" : " ")}) {radio.Content}", true, false);
            case Button button: return ($"[button] {button.Text}", true, false);
            case ActivityIndicator { IsRunning: true }: return ("(busy)", false, false);
            case RefreshView { IsRefreshing: true }: return ("(refreshing)", false, true);
            case DrawingView drawing: return ($"[drawing] {drawing.Lines.Count} lines", true, false);
            case SKCanvasView: return ("[canvas]", true, false);
        }
        if (HasTap(e)) return ("[tap] " + string.Join(" | ", Texts(e)), true, true);
        return (null, false, true);
    }

    static IEnumerable<string> Texts(Element e) => e is VisualElement { IsVisible: false } ? [] : e is Label label
        ? [label.FormattedText?.ToString() ?? label.Text]
        : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Texts).Where(t => !string.IsNullOrEmpty(t));

    /// <summary>List rows: each row's ItemTemplate (or its DataTemplateSelector's choice) made with the row as BindingContext.</summary>
    void Rows(Element list, StringBuilder text, string indent)
    {
        var items = ((list as ItemsView)?.ItemsSource ?? (list as ListView)?.ItemsSource)?.Cast<object>().ToList() ?? [];
        if (items.Count == 0) Part(list, (list as ItemsView)?.EmptyView, text, indent);
        for (int i = 0; i < items.Count; i++)
        {
            Element row = list is ListView listView ? Cell(listView, i) : RowView((ItemsView)list, items[i]);
            var view = row is ViewCell cell ? cell.View : row;
            // A grouped ListView's group header is a TextCell (GroupDisplayBinding).
            var rowText = row is TextCell textCell ? [textCell.Text, textCell.Detail] : Texts(view);
            text.AppendLine($"{indent}{Number(view)}. [row] {string.Join(" | ", rowText.Where(t => !string.IsNullOrEmpty(t)))}");
            if (view is View) foreach (var child in ((IVisualTreeElement)view).GetVisualChildren().OfType<Element>()) Walk(child, text, indent + "  ", true);
            // A grouped ListView's row is its group's header; the group's members follow it.
            if (list is ListView { IsGroupingEnabled: true } grouped)
                foreach (var member in ((ITemplatedItemsView<Cell>)grouped).TemplatedItems.GetGroup(i).OfType<ViewCell>())
                    Walk(member.View, text, indent + "  ", false);
        }
    }

    void Part(Element list, object part, StringBuilder text, string indent)
    {
        if (part is View view) { view.Parent ??= list; Walk(view, text, indent, false); }
        else if (part != null) text.AppendLine(indent + part);
    }

    static Cell Cell(ListView list, int index) => ((ITemplatedItemsView<Cell>)list).TemplatedItems[index];

    readonly ConditionalWeakTable<ItemsView, Dictionary<object, Element>> rows = new();

    Element RowView(ItemsView list, object item)
    {
        var made = rows.GetOrCreateValue(list);
        if (item != null && made.TryGetValue(item, out var row)) return row;
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        row = template?.CreateContent() as Element ?? new Label { Text = item?.ToString() };
        row.BindingContext = item;
        row.Parent = list;
        if (item != null) made[item] = row;
        return row;
    }

    IEnumerable<Element> FlyoutItems(Shell shell) => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g);
    static string Title(Element e) => ((BaseShellItem)e).Title;

    /// <summary>The colour of the Shell's bars on this page (Shell.BackgroundColor), set on the page or the nearest item above it.</summary>
    static string ShellColour(Element page)
    {
        var colour = Microsoft.Maui.Controls.Shell.BackgroundColorProperty;
        for (Element e = page; e != null; e = e.Parent)
            if (e.IsSet(colour)) return ((Color)e.GetValue(colour))?.ToArgbHex();
        return null;
    }

    #endregion

    #region Commands

    /// <summary>Runs one typed command (see README.md), waits until the app has settled and renders the screen.</summary>
    public async Task Execute(string command)
    {
        var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string verb = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1] : "";
        var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg2 = args.Length > 1 ? args[1] : "";
        if (Pending != null && verb is not ("answer" or "back" or "wait"))
            throw new InvalidOperationException($"answer first: {Pending.Text}");
        switch (verb)
        {
            case "answer": await Loop.Run(() => Answer(rest)); break;
            case "back": await Loop.Run(() => { if (Pending != null) Answer(null); else Back(); }); break;
            case "type": await Loop.Run(() => (Get(args[0]) as InputView ?? throw new ArgumentException("not an entry")).Text = arg2); break;
            case "pick": await Loop.Run(() => Pick(Get(args[0]), arg2)); break;
            case "toggle": await Loop.Run(() => Toggle(Get(args[0]))); break;
            case "tap": await Loop.Run(() => Tap(Get(args[0]))); break;
            case "refresh": await Loop.Run(Refresh); break;
            case "flyout": Say(await Loop.Run(() => $"flyout [{string.Join(" ", Texts((Element)Shell().FlyoutHeader))}]: "
                + string.Join(" | ", FlyoutItems(Shell()).Select((e, i) => $"{i + 1}) {Title(e)}")))); break;
            case "open": await Loop.Run(() => Open(rest)); break;
            case "draw": await Loop.Run(() => Draw(Get(args[0]), arg2)); break;
            case "push": await Task.Run(() => AppWiring.Push(rest)); break;
            case "token": await Task.Run(() => AppWiring.NewToken(this, rest)); break;
            case "wait": await Task.Delay(TimeSpan.FromSeconds(double.Parse(rest == "" ? "1" : rest, CultureInfo.InvariantCulture))); break;
            default: throw new ArgumentException($"unknown command '{verb}'");
        }
        await Settle();
        Render();
    }

    Element Get(string number) => int.TryParse(number, out int n) && n >= 1 && n <= targets.Count
        ? targets[n - 1] : throw new ArgumentException($"no element {number} on the screen (render again)");

    Shell Shell() => Window.Page as Shell ?? throw new InvalidOperationException("the screen has no flyout");

    static void Pick(Element e, string value)
    {
        switch (e)
        {
            case Picker picker:
                IPicker items = picker;
                var index = Enumerable.Range(0, items.GetCount()).FirstOrDefault(i => string.Equals(items.GetItem(i), value, StringComparison.OrdinalIgnoreCase), -1);
                if (index < 0 && int.TryParse(value, out int n) && n >= 1 && n <= items.GetCount()) index = n - 1;
                picker.SelectedIndex = index >= 0 ? index : throw new ArgumentException($"'{value}' is not in the picker");
                break;
            case DatePicker date: var day = DateTime.Parse(value, CultureInfo.InvariantCulture); Dialog(date, () => date.Date = day); break;
            case TimePicker time: var hour = TimeSpan.Parse(value, CultureInfo.InvariantCulture); Dialog(time, () => time.Time = hour); break;
            default: throw new ArgumentException("not a picker");
        }
    }

    /// <summary>Android's date and time dialogs focus the picker and unfocus it when they close.</summary>
    static void Dialog(IView picker, Action set)
    {
        picker.IsFocused = true;
        set();
        picker.IsFocused = false;
    }

    static void Toggle(Element e)
    {
        switch (e)
        {
            case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
            case CheckBox check: check.IsChecked = !check.IsChecked; break;
            case RadioButton radio: radio.IsChecked = true; break;
            default: throw new ArgumentException("not a switch, checkbox or radio button");
        }
    }

    static void Tap(Element e)
    {
        if (e is VisualElement { IsEnabled: false }) throw new InvalidOperationException("that element is disabled");
        switch (e)
        {
            case IButton button: button.Pressed(); button.Released(); button.Clicked(); return;
            case Switch or CheckBox or RadioButton: Toggle(e); return;
        }
        // A row or a view with a tap gesture: the app's lists select nothing, their rows take taps through gestures.
        var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", Any)!;
        foreach (var tap in ((e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? []).ToList())
            sendTapped.Invoke(tap, [e, null]);
    }

    void Refresh()
    {
        var refresh = Descendants(Top()).OfType<RefreshView>().FirstOrDefault(r => r.IsEnabled && r.IsRefreshEnabled)
            ?? throw new InvalidOperationException("nothing to pull to refresh on this screen");
        refresh.IsRefreshing = true;
    }

    static IEnumerable<Element> Descendants(Element e) =>
        e is VisualElement { IsVisible: false } ? [] : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Descendants).Prepend(e);

    /// <summary>The hardware back button.</summary>
    void Back()
    {
        if (!((IWindow)Window).BackButtonClicked()) Say("back: the app goes to the background (Android would leave it)");
    }

    Task Open(string name)
    {
        var shell = Shell();
        var items = FlyoutItems(shell).ToList();
        var item = items.FirstOrDefault(e => string.Equals(Title(e), name, StringComparison.OrdinalIgnoreCase))
            ?? (int.TryParse(name, out int n) && n >= 1 && n <= items.Count ? items[n - 1] : throw new ArgumentException($"no flyout item '{name}'"));
        return ((IShellController)shell).OnFlyoutItemSelectedAsync(item);
    }

    /// <summary>Draws one line through the points: on a drawing view it becomes one of its Lines, in the view's colour and
    /// width; a canvas gets the touches.</summary>
    static void Draw(Element e, string pointsText)
    {
        var points = pointsText.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(',')).Select(p => new PointF(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToList();
        switch (e)
        {
            case DrawingView drawing:
                drawing.Lines.Add(new DrawingLine { Points = new(points), LineColor = drawing.LineColor, LineWidth = drawing.LineWidth });
                break;
            // A canvas takes touch events: pressed at the first point, moved through the rest, released at the last.
            case SKCanvasView canvas:
                for (int i = 0; i < points.Count; i++)
                {
                    var action = i == 0 ? SKTouchAction.Pressed : i == points.Count - 1 ? SKTouchAction.Released : SKTouchAction.Moved;
                    canvas.SendTouch(new SKTouchEventArgs(1, action, new SKPoint(points[i].X, points[i].Y), i < points.Count - 1));
                }
                break;
            default: throw new ArgumentException("nothing to draw on");
        }
    }

    #endregion
}
