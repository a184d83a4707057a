// Stand-in for Windows Phone's navigation (System.Windows.Navigation, Microsoft.Phone.Controls with the
// toolkit's TransitionFrame) and shell (Microsoft.Phone.Shell): only the types and members that PhoneApp5
// and its XAML use. The frame navigates for real, on the UI thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }

    public enum PageOrientation { Portrait, Landscape }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; } = new NavigationContext();
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        internal Uri Source { get; set; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        // As on the phone, the page changes after the current handler returns.
        public bool Navigate(Uri source)
        {
            SynchronizationContext.Current.Post(_ => Open(source), null);
            return true;
        }

        public void GoBack()
        {
            // With an empty back stack, Pop throws InvalidOperationException only later, when the
            // posted callback runs on the UI thread. On the phone, GoBack throws at once when
            // CanGoBack is false.
            SynchronizationContext.Current.Post(_ => Show(backStack.Pop()), null);
        }

        private void Open(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                string[] parts = source.OriginalString.Split('?');
                XElement xaml = XamlReader.Read(new Uri(parts[0], UriKind.Relative));
                Type type = Application.Current.GetType().Assembly.GetType((string)xaml.Attribute(XamlReader.X + "Class"), true);
                page = (PhoneApplicationPage)Activator.CreateInstance(type);
                foreach (string pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
                {
                    string[] kv = pair.Split('=');
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv.Length > 1 ? kv[1] : "");
                }
            }
            catch (Exception ex)
            {
                var failed = new NavigationFailedEventArgs(ex.GetBaseException());
                NavigationFailed?.Invoke(this, failed);
                if (failed.Handled)
                    return;
                throw failed.Exception;
            }
            page.NavigationService = new NavigationService(this);
            page.Source = source;
            if (Content is PhoneApplicationPage previous)
                backStack.Push(previous);
            Show(page);
        }

        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            CurrentSource = page.Source;
            Navigated?.Invoke(this, new NavigationEventArgs());
            // Unlike the phone, no Navigating event is raised and no page gets OnNavigatedTo or
            // OnNavigatedFrom. The frame only sets Content, raises Navigated and then raises the
            // page's Loaded.
            page.OnLoaded();
        }
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Nothing in this stub raises Activated or Deactivated, while on the phone they come when
        /// the app is left and resumed.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // The phone's start of the app and its close.
        public void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        public void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public static class SystemTray
    {
        public static readonly System.Windows.DependencyProperty IsVisibleProperty = new System.Windows.DependencyProperty(typeof(bool), true);
    }
}
