// Stand-in for Silverlight for Windows Phone's System.Windows.Controls, Media and Imaging: only the types
// and members that PhoneApp5 and its XAML use. They hold state and draw nothing.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        /// <summary>
        /// Only Tap raises Click here. Press and Release on a button raise just the mouse events,
        /// whereas on the phone a press and release over a button raises Click.
        /// </summary>
        public event RoutedEventHandler Click;

        // The phone's tap.
        public virtual void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class HyperlinkButton : Button
    {
        public Uri NavigateUri { get; set; }

        // A tap navigates the frame that shows the link's page.
        public override void Tap()
        {
            base.Tap();
            if (NavigateUri != null)
                ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(NavigateUri);
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public Brush Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        /// <summary>
        /// Children is a plain List here and does not track parents. The real Panel.Children is a
        /// UIElementCollection that throws when the element added is already another element's
        /// child.
        /// </summary>
        public List<UIElement> Children { get; } = new List<UIElement>();
        public Brush Background { get; set; }
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = new DependencyProperty(typeof(int), 0);
        public static readonly DependencyProperty ColumnProperty = new DependencyProperty(typeof(int), 0);

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public bool ShowGridLines { get; set; }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
    }

    [ContentProperty("GradientStops")]
    public class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

// Named by the app's usings alone.
namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Storyboard has no members here, while the real Storyboard holds and runs animations.
    /// </summary>
    public class Storyboard
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}
