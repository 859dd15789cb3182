// Stand-in for Caliburn.Micro (ViewLocator, ViewModelBinder and its name conventions, View.Model), written from
// RalveZa.UI's callers and views.
namespace Caliburn.Micro
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Caliburn.Micro.Xaml;

    /// <summary>
    /// Finds and creates the view of a view model by name: <c>X.ViewModels.FooViewModel</c> has the view
    /// <c>X.Views.FooView</c>.
    /// </summary>
    internal static class ViewLocator
    {
        public static UIElement LocateForModel(object model, object context)
        {
            var modelType = model.GetType();
            var viewName = string.Join(".", modelType.FullName.Split('.').Select(part => part == "ViewModels" ? "Views" : part));
            if (viewName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            }

            var viewType = new[] { modelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(viewName, false))
                .FirstOrDefault(t => t != null);
            if (viewType == null)
            {
                return new TextBlock { Text = $"Cannot find view for {modelType.FullName}." };
            }

            try
            {
                return (UIElement)Activator.CreateInstance(viewType);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>
    /// Binds a located view to its view model: applies the name conventions, sets the DataContext and tells the
    /// view model about its view.
    /// </summary>
    internal static class ViewModelBinder
    {
        public static void Bind(object model, UIElement view, object context)
        {
            var element = view as FrameworkElement;
            if (element != null)
            {
                ApplyConventions(model, element);
                element.DataContext = model;
            }

            (model as IViewAware)?.AttachView(view, context);
        }

        /// <summary>
        /// An element named like a view-model property binds its main property to it; a button named like a
        /// view-model method calls it on Click (and is enabled by a <c>CanName</c> property if there is one).
        /// Values and bindings the view sets itself are left alone.
        /// </summary>
        private static void ApplyConventions(object model, FrameworkElement root)
        {
            var modelType = model.GetType();
            foreach (var element in NamedElements(root))
            {
                var name = element.Name;
                var property = PropertyOf(modelType, name);
                var method = modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == name && !m.IsSpecialName);

                var button = element as ButtonBase;
                if (button != null && method != null && property == null && Message.GetAttach(button) == null)
                {
                    button.Click += (s, e) => Message.Invoke(model, method, null, button, e);
                    var guard = PropertyOf(modelType, "Can" + name);
                    if (guard != null)
                    {
                        SetBinding(button, UIElement.IsEnabledProperty, guard, BindingMode.OneWay);
                    }
                    continue;
                }

                if (property == null)
                {
                    continue;
                }

                var twoWay = property.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay;
                if (element is TextBox)
                {
                    SetBinding(element, TextBox.TextProperty, property, twoWay);
                }
                else if (element is TextBlock)
                {
                    SetBinding(element, TextBlock.TextProperty, property, BindingMode.OneWay);
                }
                else if (element is ToggleButton)
                {
                    SetBinding(element, ToggleButton.IsCheckedProperty, property, twoWay);
                }
                else if (element is ItemsControl)
                {
                    var itemsControl = (ItemsControl)element;
                    if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string)
                        && itemsControl.Items.Count == 0)
                    {
                        SetBinding(element, ItemsControl.ItemsSourceProperty, property, BindingMode.OneWay);
                    }

                    if (element is Selector)
                    {
                        var singular = name.EndsWith("ies") ? name.Substring(0, name.Length - 3) + "y"
                            : name.EndsWith("s") ? name.Substring(0, name.Length - 1) : name;
                        var selected = new[] { "Selected" + singular, "Active" + singular }
                            .Select(n => PropertyOf(modelType, n))
                            .FirstOrDefault(p => p != null);
                        if (selected != null)
                        {
                            SetBinding(element, Selector.SelectedItemProperty, selected,
                                selected.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay);
                        }
                    }
                }
                else if (element.GetType() == typeof(ContentControl)
                         && element.ReadLocalValue(ContentControl.ContentProperty) == DependencyProperty.UnsetValue
                         && element.ReadLocalValue(View.ModelProperty) == DependencyProperty.UnsetValue)
                {
                    var contentControl = (ContentControl)element;
                    var type = property.PropertyType;
                    var showsViewModel = contentControl.ContentTemplate == null && contentControl.ContentTemplateSelector == null
                        && !(type.IsValueType || type == typeof(string) || typeof(UIElement).IsAssignableFrom(type));
                    SetBinding(element, showsViewModel ? View.ModelProperty : ContentControl.ContentProperty, property, BindingMode.OneWay);
                }
            }
        }

        private static PropertyInfo PropertyOf(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty target, PropertyInfo property, BindingMode mode)
        {
            if (element.ReadLocalValue(target) != DependencyProperty.UnsetValue)
            {
                return;
            }

            var binding = new Binding(property.Name) { Mode = mode };
            if (target == TextBox.TextProperty)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
            element.SetBinding(target, binding);
        }

        /// <summary>
        /// The named elements of a view, not looking inside nested user controls (they are views of their own).
        /// </summary>
        private static IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
        {
            var pending = new Queue<object>();
            pending.Enqueue(root);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                var element = current as FrameworkElement;
                if (element != null && element != root)
                {
                    if (!string.IsNullOrEmpty(element.Name))
                    {
                        yield return element;
                    }
                    if (element is UserControl)
                    {
                        continue;
                    }
                }

                var node = current as DependencyObject;
                if (node != null)
                {
                    foreach (var child in LogicalTreeHelper.GetChildren(node))
                    {
                        pending.Enqueue(child);
                    }
                }
            }
        }
    }
}

namespace Caliburn.Micro.Xaml
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// <c>cal:View.Model</c>: a ContentControl shows the located view of the view model it is given, bound to it,
    /// and again whenever the model changes.
    /// </summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject host)
        {
            return host.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject host, object value)
        {
            host.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            UIElement view = null;
            if (e.NewValue != null)
            {
                view = ViewLocator.LocateForModel(e.NewValue, null);
                ViewModelBinder.Bind(e.NewValue, view, null);
            }

            ((ContentControl)host).Content = view;
        }
    }

    /// <summary>
    /// <c>cal:Bind.ModelWithoutContext="{Binding}"</c> on the root of a DataTemplate: tells the view model it shows
    /// about that element as its view (so its view hooks run), leaving the element's DataContext alone.
    /// </summary>
    public static class Bind
    {
        public static readonly DependencyProperty ModelWithoutContextProperty = DependencyProperty.RegisterAttached(
            "ModelWithoutContext", typeof(object), typeof(Bind), new PropertyMetadata(null, OnModelWithoutContextChanged));

        public static object GetModelWithoutContext(DependencyObject element)
        {
            return element.GetValue(ModelWithoutContextProperty);
        }

        public static void SetModelWithoutContext(DependencyObject element, object value)
        {
            element.SetValue(ModelWithoutContextProperty, value);
        }

        private static void OnModelWithoutContextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (e.NewValue as IViewAware)?.AttachView(element);
        }
    }
}
