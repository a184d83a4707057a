// Stand-in for Silverlight's XAML parser behind Application.LoadComponent and the frame: reads the app's
// XAML from its resources for real and builds the elements it names.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlReader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Compatibility = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        private static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows", "System.Windows.Media" };

        private readonly object component;
        private readonly HashSet<XNamespace> ignorable = new HashSet<XNamespace> { Compatibility, XNamespace.Xmlns };

        private XamlReader(object component, XElement root)
        {
            this.component = component;
            foreach (string prefix in ((string)root.Attribute(Compatibility + "Ignorable") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                ignorable.Add(root.GetNamespaceOfPrefix(prefix));
        }

        // "/Assembly;component/path", or "/path" in the app's own assembly.
        internal static XElement Read(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            Assembly assembly = Application.Current.GetType().Assembly;
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                assembly = Assembly.Load(path.Substring(0, component));
                path = path.Substring(component + ";component/".Length);
            }
            Stream stream = assembly.GetManifestResourceStream(path) ?? throw new IOException("Cannot locate resource '" + path + "'.");
            using (stream)
                return XDocument.Load(stream).Root;
        }

        internal static void Load(object component, Uri uri)
        {
            XElement root = Read(uri);
            new XamlReader(component, root).Fill(component, root);
        }

        private void Fill(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || ignorable.Contains(attribute.Name.Namespace))
                    continue;
                if (attribute.Name == X + "Name" || attribute.Name == "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    (component as FrameworkElement)?.Names.Add(attribute.Value, target);
                }
                else if (attribute.Name.Namespace != X)
                    SetMember(target, element, attribute.Name, attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                    foreach (XElement item in child.Elements())
                        Add(target, property, item);
                }
                else
                {
                    // An element child goes to the type's [ContentProperty]. On a type without
                    // one, this stub fails with a NullReferenceException on content.Name, where
                    // Silverlight reports a XamlParseException.
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    Add(target, target.GetType().GetProperty(content.Name), child);
                }
            }
        }

        // A collection gets the item (under its x:Key in a dictionary); any other property is set to it.
        private void Add(object target, PropertyInfo property, XElement item)
        {
            object value = Create(item);
            object current = property.GetValue(target);
            if (current is IDictionary dictionary)
                dictionary.Add((string)item.Attribute(X + "Key"), value);
            else if (current is IList list)
                list.Add(value);
            else
                property.SetValue(target, value);
        }

        private object Create(XElement element)
        {
            object created = Activator.CreateInstance(Resolve(element.Name));
            Fill(created, element);
            return created;
        }

        private static Type Resolve(XName name)
        {
            string xmlns = name.NamespaceName;
            string[] namespaces = xmlns.StartsWith("clr-namespace:") ? new[] { xmlns.Substring(14).Split(';')[0] } : PresentationNamespaces;
            Type type = (from assembly in AppDomain.CurrentDomain.GetAssemblies()
                         from ns in namespaces
                         select assembly.GetType(ns + "." + name.LocalName)).FirstOrDefault(t => t != null);
            return type ?? throw new XamlParseException("The type '" + name.LocalName + "' was not found in " + xmlns + ".");
        }

        // A property, an attached property (Owner.Property) or an event wired to the component's method.
        private void SetMember(object target, XElement element, XName name, string value)
        {
            int dot = name.LocalName.IndexOf('.');
            if (dot > 0)
            {
                XNamespace xmlns = name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : name.Namespace;
                Type owner = Resolve(xmlns + name.LocalName.Substring(0, dot));
                var dp = (DependencyProperty)owner.GetField(name.LocalName.Substring(dot + 1) + "Property").GetValue(null);
                ((DependencyObject)target).SetValue(dp, Convert(value, dp.PropertyType));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name.LocalName);
            if (property != null)
            {
                property.SetValue(target, Convert(value, property.PropertyType));
                return;
            }
            EventInfo handler = target.GetType().GetEvent(name.LocalName) ?? throw new XamlParseException("Unknown member '" + name.LocalName + "' on " + target.GetType().Name + ".");
            handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, value));
        }

        /// <summary>
        /// Of the markup extensions, only {StaticResource key} is handled here, looked up in the
        /// app's resources and then the theme. Silverlight's parser also resolves {Binding},
        /// {TemplateBinding} and others. In this stub those reach the type conversions below as
        /// literal text.
        /// </summary>
        private static object Convert(string value, Type type)
        {
            if (value.StartsWith("{StaticResource "))
            {
                string key = value.Substring(16, value.Length - 17).Trim();
                if (Application.Current.Resources.TryGetValue(key, out object resource) || Application.Theme.TryGetValue(key, out resource))
                    return resource;
                throw new XamlParseException("Cannot find a Resource with the Name/Key " + key);
            }
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Type))
                return Resolve(Presentation + value);
            if (type == typeof(Brush))
                return new SolidColorBrush { Color = ToColor(value) };
            if (type == typeof(Color))
                return ToColor(value);
            if (type == typeof(FontFamily))
                return new FontFamily(value);
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            if (type != typeof(Thickness) && type != typeof(Point) && type != typeof(GridLength))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (value == "Auto")
                return GridLength.Auto;
            double[] numbers = value.Split(',').Select(n => n.Trim().TrimEnd('*')).Select(n => n == "" ? 1 : double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Thickness))
                return numbers.Length == 1 ? new Thickness(numbers[0]) : new Thickness(numbers[0], numbers[1], numbers[2], numbers[3]);
            if (type == typeof(Point))
                return new Point(numbers[0], numbers[1]);
            return new GridLength(numbers[0], value.EndsWith("*") ? GridUnitType.Star : GridUnitType.Pixel);
        }

        private static Color ToColor(string value)
        {
            if (value.StartsWith("#"))
            {
                uint argb = System.Convert.ToUInt32(value.Substring(1), 16) | (value.Length == 7 ? 0xFF000000 : 0);
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            Drawing.Color known = Drawing.Color.FromName(value);
            if (!known.IsKnownColor)
                throw new XamlParseException("Unknown colour '" + value + "'.");
            return Color.FromArgb(known.A, known.R, known.G, known.B);
        }
    }
}
