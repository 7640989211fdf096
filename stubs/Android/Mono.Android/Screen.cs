// Stand-in for the handset's screen: what a test (or the launcher) reads and acts on, the way a
// user would: the page shown, an open popup, a pending alert, the toasts and the browser.
// Everything runs on the app's main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public sealed class Screen
    {
        readonly Host host;

        internal Screen(Host host) => this.host = host;

        static Platform Platform => Platform.Current;

        public void Run(Action action) => host.Send(_ => action(), null);

        public T Run<T>(Func<T> read)
        {
            T value = default;
            host.Send(_ => value = read(), null);
            return value;
        }

        // Waits until the screen shows what the condition asks for.
        public void WaitFor(Func<bool> condition, double seconds = 20)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(() => Platform != null && condition()))
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("The screen did not show what was awaited. It shows:\n" + Text);
                Thread.Sleep(50);
            }
        }

        public Page Page => Run(() => Platform?.Page);
        public VisualElement Popup => Run(() => Platform?.Popup);
        public AlertArguments Alert => Run(() => Platform?.Alert);
        public IReadOnlyList<string> Toasts => host.Toasts;
        public string Browser => host.Browser;
        public bool AppClosed => Run(() => host.AppClosed);

        // The element named name (x:Name) in the popup, else on the page.
        public T Find<T>(string name) where T : Element => Run(() =>
            (T)Elements().FirstOrDefault(e => e is T && e.StyleId == name) ?? throw new ArgumentException($"No {typeof(T).Name} '{name}' on the screen:\n{Text}"));

        public Button Button(string text) => Run(() =>
            Elements().OfType<Button>().FirstOrDefault(b => b.Text == text) ?? throw new ArgumentException($"No button '{text}' on the screen:\n{Text}"));

        // Taps the entry (it takes the focus from the one that had it) and types text over its content.
        public void Type(string entryName, string text)
        {
            var entry = Find<InputView>(entryName);
            Run(() =>
            {
                entry.Focus();
                entry.Text = text;
            });
        }

        // The focused field loses the focus (the user closes the keyboard or taps elsewhere).
        public void Unfocus() => Run(() => Platform.Focused?.Unfocus());

        // The keyboard's Enter key in the entry.
        public void Complete(string entryName)
        {
            var entry = Find<Entry>(entryName);
            Run(() => entry.SendCompleted());
        }

        public void Click(string buttonText)
        {
            var button = Button(buttonText);
            Run(() =>
            {
                Platform.Touch(button);
                button.SendClicked();
            });
        }

        // Taps the element: its tap recognizers fire (a double tap for one that wants two).
        public void Tap(View view) => Run(() =>
        {
            Platform.Touch(view);
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        });

        public void Tap(string name) => Tap(Find<View>(name));

        public void Select(string listName, int row)
        {
            var list = Find<SelectableItemsView>(listName);
            Run(() =>
            {
                Platform.Touch(list);
                list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(row);
            });
        }

        public void Back() => Run(() => host.Foreground.OnBackPressed());

        public void Answer(bool accept) => Run(() => Platform.Alert.SetResult(accept));

        // A tap outside the open popup.
        public void TapOutside() => Run(() => Platform.LightDismiss());

        IEnumerable<Element> Elements()
        {
            IEnumerable<Element> Walk(Element root) =>
                new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Walk));
            return (Platform.Popup != null ? Walk(Platform.Popup) : Enumerable.Empty<Element>()).Concat(Walk(Platform.Page));
        }

        // The screen as text: the page, an open popup, a pending alert, the browser and the toasts.
        public string Text => host.Crash != null ? "The app stopped: " + host.Crash : Run(() =>
        {
            var text = new StringBuilder();
            if (host.AppClosed)
                return "(home screen)";
            if (!(host.Foreground is FormsAppCompatActivity) || Platform == null)
                return $"== {host.Foreground?.GetType().Name}";
            text.AppendLine($"== {Platform.Page.GetType().Name}");
            Print(Platform.Page, text);
            if (Platform.Popup != null)
            {
                text.AppendLine($"== popup {Platform.Popup.GetType().Name}");
                Print(Platform.Popup, text);
            }
            if (Platform.Alert is AlertArguments alert)
                text.AppendLine($"== alert {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
            if (host.Browser != null)
                text.AppendLine($"== browser {host.Browser}");
            return text.ToString();
        });

        static void Print(Element element, StringBuilder text)
        {
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    text.AppendLine(label.Text);
                    return;
                case Entry entry:
                    text.AppendLine($"[{entry.StyleId}: {(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.IsPassword ? "****" : entry.Text)}]");
                    return;
                case Editor editor:
                    text.AppendLine($"[{editor.StyleId}: {(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text)}]");
                    return;
                case Picker picker:
                    text.AppendLine($"<{picker.SelectedItem ?? picker.Title}>");
                    return;
                case Button button:
                    text.AppendLine($"({button.Text})");
                    return;
                case RadioButton radio:
                    text.AppendLine($"({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                    return;
                case ItemsView list:
                    foreach (object item in list.ItemsSource ?? (IEnumerable)new object[0])
                        text.AppendLine("| " + string.Join(" | ", Row(list, item)));
                    if (list.ItemsSource == null && list.EmptyView is string empty)
                        text.AppendLine("| " + empty);
                    return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Print(child, text);
        }

        // A list row as its item template shows it.
        static IEnumerable<string> Row(ItemsView list, object item)
        {
            var view = (View)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            return new[] { view }.Concat(view is Layout<View> layout ? layout.Children : Enumerable.Empty<View>())
                .OfType<Label>().Select(l => l.Text);
        }
    }
}
