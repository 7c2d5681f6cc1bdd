// The stand-in's text screen: prints what the phone shows (the top popup, else the current page)
// and passes on a typed text or a tap as a renderer would (see README.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brinetix;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Droid
{
    public static class Screen
    {
        /// <summary>The page on top: the last popup, else the navigation's current page.</summary>
        public static Page Top => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? (Page)App.Instance.CurrentPage;

        public static string Render() => Phone.Main.Invoke(() =>
        {
            var text = new StringBuilder();
            var top = Top;
            var stack = string.Join(" > ", App.Instance.BaseNavigation.NavigationStack.Select(p => p.GetType().Name));
            text.AppendLine(top is Rg.Plugins.Popup.Pages.PopupPage ? "== popup " + top.GetType().Name + " ==" : "== " + stack + " ==");
            foreach (var element in Visible(top))
            {
                string line = Describe(element);
                if (line != null)
                    text.AppendLine(line);
            }
            return text.ToString();
        });

        /// <summary>Sets an entry's text as its renderer does; no text empties it ("").</summary>
        public static void Type(string name, string text) => Phone.Main.Invoke(() =>
        {
            var entry = Visible(Top).OfType<Entry>().FirstOrDefault(e => e.StyleId == name)
                ?? throw new ArgumentException("no entry named " + name);
            entry.SetValueFromRenderer(Entry.TextProperty, text ?? string.Empty);
        });

        /// <summary>Taps a button, or a view with a tap gesture, by name, text or image file.</summary>
        public static void Tap(string target) => Phone.Main.Invoke(() =>
        {
            var view = Visible(Top).OfType<View>().FirstOrDefault(v => Names(v).Contains(target) && (v is Button || Taps(v).Any()))
                ?? throw new ArgumentException("nothing to tap: " + target);
            if (view is Button button)
                ((IButtonController)button).SendClicked();
            else
                foreach (var tap in Taps(view))
                    tap.SendTapped(view);
        });

        /// <summary>
        /// Waits until the app is idle: no Wait popup, not busy, no animation running, nothing
        /// queued on the main thread, for a few checks in a row.
        /// </summary>
        public static void WaitIdle(int timeoutMs = 30000)
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < 3 && clock.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(40);
                bool idle = Phone.Main.Invoke(() => !App.Instance.IsBusy && !Phone.Animating
                    && !PopupNavigation.Instance.PopupStack.Any(p => p is Brinetix.PopupPage.Wait));
                quiet = idle ? quiet + 1 : 0;
            }
        }

        /// <summary>Runs `type NAME TEXT`, `tap TARGET`; false on `quit` or the input's end.</summary>
        public static bool Command(string line, TextWriter output)
        {
            var words = (line ?? "quit").Trim().Split(' ', 3);
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "type": Type(words.ElementAtOrDefault(1), words.ElementAtOrDefault(2)); break;
                    case "tap": Tap(line.Trim().Substring(4)); break;
                    case "": break;
                    default: output.WriteLine("commands: type NAME TEXT | tap NAME-or-TEXT | quit"); return true;
                }
            }
            catch (ArgumentException e)
            {
                output.WriteLine(e.Message);
                return true;
            }
            WaitIdle();
            output.Write(Render());
            return true;
        }

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is Button || element is Entry || element is Label)
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Visible(child))
                    yield return e;
        }

        private static IEnumerable<TapGestureRecognizer> Taps(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>();

        private static string File(Image image) => (image.Source as FileImageSource)?.File;

        private static IEnumerable<string> Names(View view)
        {
            yield return view.StyleId;
            if (view is Button button) yield return button.Text;
            if (view is Label label) yield return label.Text;
            if (view is Image image) yield return File(image);
        }

        private static string Describe(Element element)
        {
            string tap = element is View view && Taps(view).Any() ? " (tap)" : "";
            switch (element)
            {
                case Button button: return "button: " + button.Text;
                case Entry entry: return "entry " + entry.StyleId + ": \"" + entry.Text + "\"" + (entry.Placeholder != null ? " [" + entry.Placeholder + "]" : "");
                case Label label: return "label: " + label.Text?.Replace("\n", "\n  ") + tap;
                case Image image when image.StyleId != null || tap != "": return "image " + (image.StyleId != null ? image.StyleId + ": " : "") + File(image) + tap;
                case WebView web: return "webview: " + (web.Source as UrlWebViewSource)?.Url;
                case View other when tap != "": return "view " + other.StyleId + tap;
                default: return null;
            }
        }
    }
}
