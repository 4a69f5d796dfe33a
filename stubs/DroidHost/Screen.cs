// What the phone's screen shows, as text (DroidHost, see Program.cs): the page on top with its title, visible labels,
// buttons, image buttons, entries, pickers, switches, list rows (cells built from the list's ItemTemplate, with their
// controls and progress bars) and toolbar items, then the open dialogs. A row's item appears (the list's ItemAppearing)
// when the row is first shown and disappears when it leaves the list or the screen. What can be acted on gets a number
// (#n) for the commands in Shell.cs. Views whose renderer the app registers (ExportRenderer) are shown through it: a
// label shows its renderer's Android text, a tap reaches a label as a touch on that view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Page = Xamarin.Forms.Page;
using Label = Xamarin.Forms.Label;
using XView = Xamarin.Forms.View;

namespace DroidHost
{
    public sealed class Screen
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        readonly Phone _phone;
        readonly StringBuilder _text = new StringBuilder();
        Activity _activity;
        // Per list on the screen: the items whose rows have appeared, with their cells; and those of this drawing.
        readonly Dictionary<ListView, List<KeyValuePair<object, Cell>>> _appeared = new Dictionary<ListView, List<KeyValuePair<object, Cell>>>();
        readonly Dictionary<ListView, List<KeyValuePair<object, Cell>>> _shown = new Dictionary<ListView, List<KeyValuePair<object, Cell>>>();

        public Screen(Phone phone) { _phone = phone; }

        /// <summary>The numbered things of the last screen shown.</summary>
        public List<Item> Items { get; } = new List<Item>();

        /// <summary>The page on the screen, or null.</summary>
        public Page Page { get; private set; }

        public sealed class Item
        {
            public string Text;
            public Action Tap;
            public Action<string> Type;
            public Action<string> Pick;
        }

        /// <summary>Draws the screen (on the main thread); drawn again when rows that appeared or disappeared changed it.</summary>
        public string Render()
        {
            for (int pass = 0; pass < 3 && Draw(); pass++) { }
            return _text.ToString();
        }

        /// <summary>Draws the screen once, then tells the lists which rows appeared and disappeared; true if any did.</summary>
        bool Draw()
        {
            _text.Clear();
            _shown.Clear();
            Items.Clear();
            Page = null;
            _activity = _phone.Top;
            if (_activity == null)
            {
                Line("== home screen ==");
                Add(_phone.AppLabel, "app icon: ", tap: _phone.LaunchApp);
            }
            else if (_activity is FormsAppCompatActivity forms && forms.Platform != null)
            {
                Page page = forms.Platform.CurrentPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                Page = page;
                Line("== " + (string.IsNullOrEmpty(page?.Title) ? "(no title)" : page.Title) + " ==");
                if (page is ContentPage content) Walk(content.Content);
                else if (page != null) foreach (Element child in ((IElementController)page).LogicalChildren) Walk(child);
                foreach (ToolbarItem item in page?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>())
                    Add(item.Text, "toolbar: ", tap: () => ((IMenuItemController)item).Activate());
            }
            else
            {
                Line("== " + _activity.GetType().Name + " ==");
            }
            foreach (Dialog dialog in _phone.Dialogs.ToList()) RenderDialog(dialog);
            return RaiseAppearing();
        }

        /// <summary>As Android's list view does: ItemAppearing for an item whose row is newly on the screen,
        /// ItemDisappearing for one no longer in the list or on the screen (a removed row's cell has lost its item, so
        /// a cell that carries it tells the list).</summary>
        bool RaiseAppearing()
        {
            bool changed = false;
            foreach (ListView list in _appeared.Keys.Union(_shown.Keys).ToList())
            {
                var gone = _appeared.TryGetValue(list, out var was) ? was.ToList() : new List<KeyValuePair<object, Cell>>();
                var now = _shown.TryGetValue(list, out var shown) ? shown : new List<KeyValuePair<object, Cell>>();
                foreach (var row in now)
                {
                    int old = gone.FindIndex(r => Equals(r.Key, row.Key));
                    if (old >= 0) gone.RemoveAt(old);
                    else
                    {
                        ((IListViewController)list).SendCellAppearing(row.Value);
                        changed = true;
                    }
                }
                foreach (var row in gone)
                {
                    Cell cell = Equals(row.Value.BindingContext, row.Key) ? row.Value : new ViewCell { BindingContext = row.Key };
                    ((IListViewController)list).SendCellDisappearing(cell);
                    changed = true;
                }
                if (now.Count > 0) _appeared[list] = now;
                else _appeared.Remove(list);
            }
            return changed;
        }

        void RenderDialog(Dialog dialog)
        {
            var alert = dialog as AlertDialog;
            Line("<< dialog" + (string.IsNullOrEmpty(alert?.Title) ? "" : ": " + alert.Title) + " >>");
            if (!string.IsNullOrEmpty(alert?.Message)) Text("  ", alert.Message);
            if (alert == null) return;
            if (alert.View is EditText input) Line("  input: \"" + input.Text + "\"");
            if (alert.Items.Count > 0) Line("  choices: " + string.Join(" | ", alert.Items));
            if (alert.Buttons.Any()) Line("  " + string.Join(" ", alert.Buttons.Select(b => "[" + b.Text + "]")));
            else if (alert.Items.Count == 0) Line("  (working...)");
        }

        void Walk(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible)) return;
            switch (element)
            {
                case Label label:
                    string text = LabelText(label);
                    if (IsTappable(label)) Add(text, "", tap: () => TapView(label));
                    else if (!string.IsNullOrWhiteSpace(text)) Text("  ", text);
                    return;
                case Button button:
                    Add(button.Text, "[", "]" + (button.IsEnabled ? "" : " (disabled)"), tap: () => Click(button));
                    return;
                case ImageButton image:
                    string file = (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString();
                    Add(file, "[image" + (string.IsNullOrEmpty(file) ? "" : ": "), "]" + (image.IsEnabled ? "" : " (disabled)"), tap: () => Click(image));
                    return;
                case Entry entry:
                    Add(entry.Placeholder ?? "", "entry: \"" + entry.Text + "\" ", "", type: t => Type(entry, t));
                    return;
                case Editor editor:
                    Add("", "editor: \"" + editor.Text + "\"", "", type: t => editor.Text = t);
                    return;
                case Picker picker:
                    Add(picker.Title ?? "", "picker: ", " = " + (picker.SelectedItem == null ? "(none)" : picker.ItemDisplayBinding == null ? picker.SelectedItem.ToString() : picker.Items[picker.SelectedIndex]) + "  {" + string.Join(" | ", picker.Items) + "}",
                        pick: p => Pick(picker, p));
                    return;
                case Switch toggle:
                    Add("", "switch: " + (toggle.IsToggled ? "on" : "off"), "", tap: () => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case CheckBox check:
                    Add("", "checkbox: " + (check.IsChecked ? "[x]" : "[ ]"), "", tap: () => check.IsChecked = !check.IsChecked);
                    return;
                case Slider slider:
                    Line("  slider: " + slider.Value + " (" + slider.Minimum + " to " + slider.Maximum + ")");
                    RendererOf(slider);
                    return;
                case Xamarin.Forms.ProgressBar progress:
                    Line("  progress: " + Math.Round(progress.Progress * 100) + "%");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Line("  (busy...)");
                    return;
                case ListView list:
                    WalkList(list);
                    return;
            }
            if (element is XView view && IsTappable(view))
            {
                Add(string.Join(" | ", Texts(view)), "> ", tap: () => TapView(view));
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList()) Walk(child);
        }

        void WalkList(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null) Text("  -- ", string.Join(" | ", CellTexts(group.HeaderContent)));
                    for (int i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        Cell cell = group[i];
                        AddRow(list, cell, () => list.NotifyRowTapped(gi, ii, cell));
                    }
                }
                return;
            }
            // Every row of the list counts as on the screen here, so ItemAppearing fires for all
            // of its rows at once, while Android's list view only builds and shows the rows that
            // fit its height at the current scroll position.
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                Cell cell = items[i];
                AddRow(list, cell, () => list.NotifyRowTapped(index, cell));
            }
        }

        void AddRow(ListView list, Cell cell, Action tap)
        {
            if (!_shown.TryGetValue(list, out var shown)) _shown[list] = shown = new List<KeyValuePair<object, Cell>>();
            if (cell.BindingContext != null) shown.Add(new KeyValuePair<object, Cell>(cell.BindingContext, cell));
            if (!cell.IsEnabled) tap = null;
            Add(string.Join(" | ", CellTexts(cell)), "> ", tap: tap);
            if (cell is ViewCell viewCell) Controls(viewCell.View);
            // A long press on the row offers its context actions.
            foreach (MenuItem action in cell.ContextActions) Add(action.Text, "  hold: ", tap: () => ((IMenuItemController)action).Activate());
        }

        /// <summary>The controls inside a list row, each with its own number.</summary>
        void Controls(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible)) return;
            if (element is Button || element is ImageButton || element is Xamarin.Forms.ProgressBar || element is Entry || element is Switch
                || element is CheckBox || element is Picker)
            {
                Walk(element);
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList()) Controls(child);
        }

        IEnumerable<string> CellTexts(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrWhiteSpace(t));
                case SwitchCell switchCell:
                    return new[] { switchCell.Text + ": " + (switchCell.On ? "on" : "off") };
                case EntryCell entryCell:
                    return new[] { entryCell.Label + ": " + entryCell.Text };
                case ViewCell viewCell:
                    return Texts(viewCell.View);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>The visible texts inside a view.</summary>
        IEnumerable<string> Texts(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible)) yield break;
            string own = element is Label label ? LabelText(label) : element is Button button ? "[" + button.Text + "]" : null;
            if (!string.IsNullOrWhiteSpace(own))
            {
                yield return own.Replace("\n", " / ");
                yield break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
                foreach (string text in Texts(child))
                    yield return text;
        }

        string LabelText(Label label)
        {
            if (RendererOf(label) is LabelRenderer renderer && renderer.Control != null) return renderer.Control.Text;
            return label.FormattedText?.ToString() ?? label.Text ?? "";
        }

        /// <summary>The Android renderer the app registered for the view, made once per view, or null.</summary>
        IVisualElementRenderer RendererOf(VisualElement element)
        {
            if (Renderers.TryGetValue(element, out IVisualElementRenderer renderer)) return renderer;
            Type type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            renderer = (IVisualElementRenderer)Activator.CreateInstance(type, (Android.Content.Context)_activity);
            Renderers.Add(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        static bool IsTappable(XView view) => view.GestureRecognizers.Any(g => g is TapGestureRecognizer || g is WelriVik.PressedGestureRecognizer || g is WelriVik.ReleasedGestureRecognizer);

        /// <summary>A finger on the view: a label's renderer gets the touch (down, then up); tap recognizers fire.</summary>
        void TapView(XView view)
        {
            if (view is Label label && RendererOf(label) is LabelRenderer renderer && renderer.Control != null)
            {
                renderer.Control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 1, 1, 0));
                renderer.Control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 1, 1, 0));
            }
            // Every tap recognizer of the view fires on this one tap, whatever its
            // NumberOfTapsRequired; in Xamarin.Forms a recognizer that needs two taps would not
            // fire on one.
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
        }

        static void Click(VisualElement button)
        {
            // A disabled button makes this throw, whereas on Android a tap on a disabled button
            // simply does nothing.
            if (!button.IsEnabled) throw new InvalidOperationException("the button is disabled");
            ((IButtonController)button).SendClicked();
        }

        static void Type(Entry entry, string text)
        {
            // The Completed event follows right after the typed text, as if the user had pressed
            // the keyboard's done key each time; on Android it fires only when the user presses
            // that key.
            entry.Text = text;
            ((IEntryController)entry).SendCompleted();
        }

        static void Pick(Picker picker, string item)
        {
            int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase))
                ?? picker.Items.FirstOrDefault(i => i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0));
            if (index < 0) throw new ArgumentException("the picker has no item " + item);
            // The choice takes effect at once, while on Android the picker first opens a dialog of
            // its items for the user to choose from.
            picker.SelectedIndex = index;
        }

        void Add(string text, string before, string after = "", Action tap = null, Action<string> type = null, Action<string> pick = null)
        {
            Items.Add(new Item { Text = text ?? "", Tap = tap, Type = type, Pick = pick });
            Text("  #" + Items.Count + " ", before + (text ?? "").Replace("\n", " / ") + after);
        }

        void Text(string indent, string text)
        {
            foreach (string line in text.Split('\n')) Line(indent + line.TrimEnd());
        }

        void Line(string line) => _text.AppendLine(line);
    }
}
