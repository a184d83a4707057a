// Stand-in for the phone itself: starts PhoneApp5 as the system does, shows the page as text after each
// input, and takes input a command a line (tap n, press n, leave n, type n text, back, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneApp5;

namespace PhoneHost
{
    public class Phone
    {
        private readonly UiThread ui = new UiThread();
        private readonly List<UIElement> numbered = new List<UIElement>();

        public App App { get; private set; }
        public bool Closed { get; private set; }

        public static int Main()
        {
            var phone = new Phone();
            try
            {
                phone.Start();
                string line;
                while (!phone.Closed && (line = Console.ReadLine()) != null)
                    phone.Do(line);
                if (!phone.Closed)
                    phone.Do("quit");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("The app closed on an unhandled exception: " + ex.GetBaseException().GetType().FullName + ": " + ex.GetBaseException().Message);
                return 1;
            }
        }

        // Creates App, raises Launching and opens the start page that the app's manifest names.
        public void Start()
        {
            SynchronizationContext.SetSynchronizationContext(ui);
            Run(() =>
            {
                App = new App();
                PhoneApplicationService.Current.RaiseLaunching();
                XDocument manifest = XDocument.Load(typeof(App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"));
                string page = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                App.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative));
            });
            Show();
        }

        public void Do(string command)
        {
            string[] words = command.Trim().Split(' ', 3);
            UIElement element = words.Length > 1 && int.TryParse(words[1], out int n) && n > 0 && n <= numbered.Count ? numbered[n - 1] : null;
            switch (words[0])
            {
                case "tap" when element is Button button:
                    Run(button.Tap);
                    break;
                case "tap" when element != null:
                    Run(() => { element.Press(); element.Release(); });
                    break;
                case "press" when element != null:
                    Run(element.Press);
                    break;
                case "leave" when element != null:
                    Run(element.Leave);
                    break;
                case "type" when element is TextBox box:
                    Run(() => box.Text = words.Length > 2 ? words[2] : "");
                    break;
                // Unlike the phone, the back key goes straight to GoBack, or to Closing on the
                // first page. The page gets no BackKeyPress and cannot cancel it.
                case "back" when App.RootFrame.CanGoBack:
                    Run(App.RootFrame.GoBack);
                    break;
                case "back":
                case "quit":
                    Run(PhoneApplicationService.Current.RaiseClosing);
                    Closed = true;
                    return;
                default:
                    Console.WriteLine("? tap n, press n, leave n, type n text, back, quit");
                    return;
            }
            Show();
        }

        private void Run(Action action)
        {
            ui.Post(_ => action(), null);
            ui.RunUntilIdle();
        }

        // The page's path and query, then its elements in order.
        private void Show()
        {
            numbered.Clear();
            Console.WriteLine("== " + App.RootFrame.CurrentSource);
            Print(((ContentControl)App.RootFrame.Content).Content);
        }

        private void Print(object element)
        {
            switch (element)
            {
                case Grid grid:
                    foreach (var row in grid.Children.GroupBy(c => (int)c.GetValue(Grid.RowProperty)).OrderBy(r => r.Key))
                    {
                        var cells = new List<string>();
                        foreach (UIElement cell in row.OrderBy(c => (int)c.GetValue(Grid.ColumnProperty)))
                        {
                            string text = Text(cell);
                            if (text == null)
                            {
                                Flush(cells);
                                Print(cell);
                            }
                            else if (text != "")
                                cells.Add(text);
                        }
                        Flush(cells);
                    }
                    break;
                case Panel panel:
                    panel.Children.ForEach(Print);
                    break;
                case ContentControl control:
                    Print(control.Content);
                    break;
                default:
                    Flush(new List<string> { Text((UIElement)element) });
                    break;
            }
        }

        private static void Flush(List<string> cells)
        {
            if (cells.Any(c => !string.IsNullOrEmpty(c)))
                Console.WriteLine(string.Join(" | ", cells));
            cells.Clear();
        }

        // One line for an element; "" for one with nothing to show; null for one that holds others.
        private string Text(UIElement element)
        {
            switch (element)
            {
                case TextBlock block:
                    return Flat(block.Text);
                case TextBox box:
                    return Number(box) + "box " + box.Name + ": " + box.Text;
                case HyperlinkButton link:
                    return Number(link) + "link " + Flat(link.Content as string) + " -> " + link.NavigateUri;
                case Button button:
                    return Number(button) + "button " + button.Name + ": " + Flat(button.Content as string);
                case Image image when image.HasMouseHandlers:
                    return Number(image) + "picture " + image.Name + ": " + ((BitmapImage)image.Source).UriSource;
                case Panel _:
                case ContentControl _:
                    return null;
                default:
                    return "";
            }
        }

        private string Number(UIElement element)
        {
            numbered.Add(element);
            return "[" + numbered.Count + "] ";
        }

        private static string Flat(string text)
        {
            return (text ?? "").Replace("\r", "").Replace("\n", " / ");
        }
    }
}
