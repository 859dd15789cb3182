// Stand-in for Caliburn.Micro (Message.Attach actions), written from RalveZa.UI's views and view models.
// The XAML-only classes (Message, View, Bind) live in Caliburn.Micro.Xaml, which the same XAML namespace maps, so that C# files
// importing Caliburn.Micro next to the service contract (which has its own Message) see one Message only.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro.Xaml")]

namespace Caliburn.Micro.Xaml
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// <c>cal:Message.Attach="[Event Click] = [Action Save($source, $eventArgs, $dataContext, 'text', 5)]"</c>: when the
    /// event fires, calls the method on the first DataContext, from the element upwards, that has it. Several
    /// messages are separated by <c>;</c>.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly DependencyProperty DetachProperty = DependencyProperty.RegisterAttached(
            "Detach", typeof(Action), typeof(Message), new PropertyMetadata(null));

        private static readonly Regex LongForm = new Regex(@"^\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<action>.+)\]$");
        private static readonly Regex ActionForm = new Regex(@"^(?<method>\w+)\s*(\((?<parameters>.*)\))?$");

        public static string GetAttach(DependencyObject element)
        {
            return (string)element.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject element, string value)
        {
            element.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element.GetValue(DetachProperty) as Action)?.Invoke();

            Action detach = null;
            foreach (var text in Split((string)e.NewValue ?? string.Empty, ';'))
            {
                var longForm = LongForm.Match(text);
                var action = ActionForm.Match(longForm.Groups["action"].Value.Trim());
                // Only the long form "[Event X] = [Action Y]" is read here. A bare method name
                // such as "Save", which Caliburn.Micro accepts and binds to the element's default
                // event, ends in this FormatException in this stub.
                if (!longForm.Success || !action.Success)
                {
                    throw new FormatException($"Cannot read the message '{text}'.");
                }

                var eventName = longForm.Groups["event"].Value;
                var eventInfo = element.GetType().GetEvent(eventName);
                if (eventInfo == null)
                {
                    throw new ArgumentException($"{element.GetType().Name} has no event {eventName}.");
                }

                var trigger = new Trigger
                {
                    Source = element,
                    MethodName = action.Groups["method"].Value,
                    Parameters = action.Groups["parameters"].Success
                        ? Split(action.Groups["parameters"].Value, ',').ToArray()
                        : new string[0]
                };
                var argsType = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Last().ParameterType;
                var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger,
                    typeof(Trigger).GetMethod(nameof(Trigger.Fire)).MakeGenericMethod(argsType));
                // Like an interaction trigger, listen only once the element has loaded (its Loaded event at once).
                var frameworkElement = element as FrameworkElement;
                RoutedEventHandler whenLoaded = (sender, args) => eventInfo.AddEventHandler(element, handler);
                if (frameworkElement == null || frameworkElement.IsLoaded || eventName == "Loaded")
                {
                    eventInfo.AddEventHandler(element, handler);
                }
                else
                {
                    whenLoaded += (sender, args) => frameworkElement.Loaded -= whenLoaded;
                    frameworkElement.Loaded += whenLoaded;
                }
                detach += () =>
                {
                    if (frameworkElement != null)
                    {
                        frameworkElement.Loaded -= whenLoaded;
                    }
                    eventInfo.RemoveEventHandler(element, handler);
                };
            }

            element.SetValue(DetachProperty, detach);
        }

        /// <summary>
        /// Splits on <paramref name="separator"/> outside quotes; trims the parts and drops empty ones.
        /// </summary>
        private static IEnumerable<string> Split(string text, char separator)
        {
            var part = new StringBuilder();
            var quoted = false;
            foreach (var c in text + separator)
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (c == separator && !quoted)
                {
                    var value = part.ToString().Trim();
                    if (value.Length > 0)
                    {
                        yield return value;
                    }
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
        }

        /// <summary>
        /// Calls <paramref name="method"/> on <paramref name="target"/>. Given parameters are <c>$source</c>,
        /// <c>$eventArgs</c>, <c>$dataContext</c>, <c>'text'</c> or a literal, converted to the parameter types; with
        /// none given, each parameter gets the source, the event args or the DataContext, whichever fits its type.
        /// </summary>
        internal static void Invoke(object target, MethodInfo method, string[] parameters, DependencyObject source, object eventArgs)
        {
            var dataContext = DataContextOf(source);
            var values = method.GetParameters().Select((p, i) =>
            {
                if (parameters == null || parameters.Length == 0)
                {
                    return new[] { source, eventArgs, dataContext }.FirstOrDefault(v => p.ParameterType.IsInstanceOfType(v));
                }

                var text = parameters[i];
                object value;
                if (string.Equals(text, "$source", StringComparison.OrdinalIgnoreCase))
                {
                    value = source;
                }
                else if (string.Equals(text, "$eventArgs", StringComparison.OrdinalIgnoreCase))
                {
                    value = eventArgs;
                }
                else if (string.Equals(text, "$dataContext", StringComparison.OrdinalIgnoreCase))
                {
                    value = dataContext;
                }
                else
                {
                    // Only $source, $eventArgs and $dataContext are special values here. Any other
                    // text, including Caliburn.Micro's $view, $this or $executionContext, is
                    // passed on as a literal string, unlike Caliburn.Micro, which resolves those
                    // names.
                    value = text.Length > 1 && text.StartsWith("'") && text.EndsWith("'") ? text.Substring(1, text.Length - 2) : text;
                }

                if (value is string && p.ParameterType != typeof(string) && p.ParameterType != typeof(object))
                {
                    value = TypeDescriptor.GetConverter(p.ParameterType).ConvertFrom(null, CultureInfo.InvariantCulture, value);
                }
                return value;
            }).ToArray();

            try
            {
                method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static object DataContextOf(DependencyObject element)
        {
            return (element as FrameworkElement)?.DataContext ?? (element as FrameworkContentElement)?.DataContext;
        }

        private sealed class Trigger
        {
            public DependencyObject Source;
            public string MethodName;
            public string[] Parameters;

            public void Fire<TEventArgs>(object sender, TEventArgs e)
            {
                for (var node = Source; node != null; node = ParentOf(node))
                {
                    var target = DataContextOf(node);
                    var method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(m => m.Name == MethodName
                                             && (Parameters.Length == 0 || m.GetParameters().Length == Parameters.Length));
                    // The method is called as soon as it is found. Unlike Caliburn.Micro, this
                    // stub never looks for a Can-prefixed guard property or method, so it never
                    // disables the element or skips the call.
                    if (method != null)
                    {
                        Invoke(target, method, Parameters, Source, e);
                        return;
                    }
                }

                throw new InvalidOperationException($"No target found for method {MethodName}.");
            }

            private static DependencyObject ParentOf(DependencyObject node)
            {
                var parent = LogicalTreeHelper.GetParent(node);
                return parent ?? (node is Visual || node is Visual3D ? VisualTreeHelper.GetParent(node) : null);
            }
        }
    }
}
