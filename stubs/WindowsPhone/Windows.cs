// Stand-in for Silverlight for Windows Phone's System.Windows: only the types and members that PhoneApp5
// and its XAML use. It holds state and draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace System.Windows
{
    public class Application
    {
        // The phone theme's resources, looked up after the app's own.
        internal static readonly ResourceDictionary Theme = new ResourceDictionary
        {
            { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneForegroundBrush", new SolidColorBrush { Color = Color.FromArgb(255, 255, 255, 255) } },
            { "PhoneTextTitle1Style", new Style { TargetType = typeof(TextBlock) } },
        };

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }

        // Raises UnhandledException for an exception on the UI thread; true when the app handled it.
        internal bool Handle(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Style
    {
        public Type TargetType { get; set; }
    }

    public class DependencyProperty
    {
        internal DependencyProperty(Type propertyType, object defaultValue)
        {
            PropertyType = propertyType;
            DefaultValue = defaultValue;
        }

        internal Type PropertyType { get; }
        internal object DefaultValue { get; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// No check is made against the property's type, so any value is stored. Silverlight's
        /// SetValue throws ArgumentException for a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }

        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
        }
    }

    public class UIElement : DependencyObject
    {
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseLeave;

        // The phone's touch input.
        public bool HasMouseHandlers
        {
            get { return MouseLeftButtonDown != null || MouseLeftButtonUp != null || MouseLeave != null; }
        }

        /// <summary>
        /// Press, Release and Leave raise the event on this element alone. On the phone, mouse
        /// button events bubble up through the parents, which here never see them.
        /// </summary>
        public void Press()
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
        }

        public void Release()
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
        }

        public void Leave()
        {
            MouseLeave?.Invoke(this, new MouseEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        // The names that LoadComponent registered on this element as the root of its XAML.
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return Names.TryGetValue(name, out object element) ? element : null;
        }

        internal void OnLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public enum TextAlignment { Center, Left, Right, Justify }

    public enum TextWrapping { Wrap, NoWrap }

    public enum FontStyle { Normal, Italic }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    // The phone prints the box and answers OK.
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        /// <summary>
        /// Even with OKCancel the answer is OK, so a cancel path in the app never runs here. On the
        /// phone the call blocks until the user picks a button.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(("MessageBox: " + caption).TrimEnd() + " " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Markup
{
    // Names the property that a XAML element's children fill.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }
}
