// Stand-in for Caliburn.Micro (ViewLocator, ViewModelBinder and its button-name convention, View.Model,
// Bind.ModelWithoutContext), written from RalveZa.UI's callers and views.
namespace Caliburn.Micro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Caliburn.Micro.Xaml;

    /// <summary>
    /// Finds and creates the view of a view model by name: <c>X.ViewModels.FooViewModel</c> has the view
    /// <c>X.Views.FooView</c>.
    /// </summary>
    internal static class ViewLocator
    {
        public static UIElement LocateForModel(object model, object context)
        {
            // Caliburn.Micro reuses the view an IViewAware model already has, and its context
            // picks another view. This stub always creates a new view and ignores the context.
            var modelType = model.GetType();
            var viewName = string.Join(".", modelType.FullName.Split('.').Select(part => part == "ViewModels" ? "Views" : part));
            if (viewName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            }

            // Caliburn.Micro searches only AssemblySource.Instance. This stub searches the model's
            // assembly first, then every loaded assembly.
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
    /// Binds a located view to its view model: applies the name convention, sets the DataContext and tells the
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
        /// A button named like a parameterless view-model method, with no message of its own, calls it on Click.
        /// </summary>
        private static void ApplyConventions(object model, FrameworkElement root)
        {
            var modelType = model.GetType();
            // Only buttons are bound here, and only to parameterless methods. Caliburn.Micro's
            // conventions also bind named elements to properties.
            foreach (var element in NamedElements(root))
            {
                var method = modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == element.Name && !m.IsSpecialName && m.GetParameters().Length == 0);
                var button = element as ButtonBase;
                if (button != null && method != null && Message.GetAttach(button) == null)
                {
                    button.Click += (s, e) => Message.Invoke(model, method, null, button, e);
                }
            }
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
