// Stand-in for Caliburn.Micro's view side (WPF): View.Model, View.IsGenerated (a window the window manager made
// around a view, whose content is the view bound and attached), ViewLocator (view model type name with
// "ViewModel" replaced by "View"; a model's cached view is reused, taken out of its old host first),
// ViewModelBinder/ConventionManager (x:Name to property and method, also inside elements that properties hold
// outside the logical tree, once per view; two-way only to a public setter, a text box on each change, a selected
// item only where the view has not bound it; items shown through their own views),
// MessageBinder.SpecialValues, ActionExecutionContext and AssemblySource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new List<Assembly>();
    }

    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        public static readonly DependencyProperty IsGeneratedProperty = DependencyProperty.RegisterAttached(
            "IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        // The view, or the content of a window generated around it.
        public static object GetFirstNonGeneratedView(object view) =>
            view is ContentControl generated && (bool)generated.GetValue(IsGeneratedProperty) ? generated.Content : view;

        // Shows the located and bound view of the new model as the content of the host.
        private static void OnModelChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs args)
        {
            // A host that is no ContentControl is ignored in this stub; Caliburn sets whatever
            // content property the host's type declares.
            if (!(targetLocation is ContentControl host))
            {
                return;
            }

            if (args.NewValue == null)
            {
                host.Content = null;
                return;
            }

            // The context is always null, as this stub has no View.Context attached property,
            // which Caliburn reads from the host.
            var view = ViewLocator.LocateForModel(args.NewValue, targetLocation, null);
            ViewModelBinder.Bind(args.NewValue, view, null);
            host.Content = view;
        }

        // Runs the action once the element is loaded; false when the view is no WPF element.
        internal static bool WhenLoaded(object view, Action action)
        {
            if (!(view is FrameworkElement element))
            {
                return false;
            }

            if (element.IsLoaded)
            {
                action();
                return true;
            }

            RoutedEventHandler handler = null;
            handler = (sender, e) =>
            {
                element.Loaded -= handler;
                action();
            };
            element.Loaded += handler;
            return true;
        }

        internal static bool TryCloseWindow(object view, bool? dialogResult)
        {
            // A view anywhere inside a window closes that whole window, since Window.GetWindow
            // climbs to it; Caliburn calls Close only on a view that has that method itself, and
            // sets DialogResult whenever one is given, not only on a modal thread.
            var window = view as Window ?? (view as DependencyObject == null ? null : Window.GetWindow((DependencyObject)view));
            if (window == null)
            {
                return false;
            }

            if (dialogResult.HasValue && System.Windows.Interop.ComponentDispatcher.IsThreadModal)
            {
                window.DialogResult = dialogResult;
            }
            else
            {
                window.Close();
            }

            return true;
        }
    }

    public static class ViewLocator
    {
        public static Func<Type, Type> LocateTypeForModelType = modelType =>
        {
            var viewName = modelType.FullName.Replace("ViewModel", "View");
            var viewNameNoNamespace = modelType.Name.Replace("ViewModel", "View");
            var assemblies = AssemblySource.Instance.Count > 0
                ? AssemblySource.Instance
                : new List<Assembly> { modelType.Assembly };
            // With AssemblySource empty the model's own assembly is searched, and a view of the
            // same short name in any namespace is taken as a fallback; Caliburn maps names by its
            // NameTransformer rules over AssemblySource only.
            return assemblies.Select(assembly => assembly.GetType(viewName)).FirstOrDefault(type => type != null && typeof(UIElement).IsAssignableFrom(type))
                   ?? assemblies.SelectMany(GetTypes).FirstOrDefault(type =>
                       type.Name == viewNameNoNamespace && typeof(UIElement).IsAssignableFrom(type));
        };

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }

        public static UIElement LocateForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType);
            if (viewType == null)
            {
                return new TextBlock { Text = $"Cannot find view for {modelType}." };
            }

            // As Caliburn does, a view the container holds (one that takes services in its constructor) comes from it.
            return IoC.GetAllInstances(viewType).FirstOrDefault() as UIElement ?? (UIElement)Activator.CreateInstance(viewType);
        }

        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement cached && !(cached is Window))
            {
                if ((cached as FrameworkElement)?.Parent is ContentControl oldHost)
                {
                    oldHost.Content = null;
                }

                return cached;
            }

            return LocateForModelType(model.GetType(), displayLocation, context);
        }
    }

    public class ElementConvention
    {
        public Type ElementType { get; set; }

        public Func<DependencyObject, DependencyProperty> GetBindableProperty { get; set; }

        public string ParameterProperty { get; set; }

        public string EventName { get; set; }
    }

    public static class ConventionManager
    {
        private static readonly Dictionary<Type, ElementConvention> ElementConventions = new Dictionary<Type, ElementConvention>();

        static ConventionManager()
        {
            AddElementConvention<PasswordBox>(null, "Password", "PasswordChanged");
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", "DataContextChanged");
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", "TextChanged");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<ButtonBase>(ContentControl.ContentProperty, "DataContext", "Click");
            AddElementConvention<MenuItem>(ItemsControl.ItemsSourceProperty, "DataContext", "Click");
            AddElementConvention<Selector>(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged");
            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded");
            AddElementConvention<ContentControl>(View.ModelProperty, "DataContext", "Loaded");
            AddElementConvention<RangeBase>(RangeBase.ValueProperty, "Value", "ValueChanged");
            AddElementConvention<Image>(Image.SourceProperty, "Source", "Loaded");
            AddElementConvention<FrameworkElement>(UIElement.VisibilityProperty, "DataContext", "Loaded");
        }

        public static ElementConvention AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            var convention = new ElementConvention
            {
                ElementType = typeof(T),
                GetBindableProperty = element => bindableProperty,
                ParameterProperty = parameterProperty,
                EventName = eventName
            };
            ElementConventions[typeof(T)] = convention;
            return convention;
        }

        // The convention of the element's type or of its nearest base type.
        public static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (ElementConventions.TryGetValue(type, out var convention))
                {
                    return convention;
                }
            }

            return null;
        }
    }

    public class ActionExecutionContext
    {
        public FrameworkElement Source { get; set; }

        public object EventArgs { get; set; }

        public object Target { get; set; }

        public MethodInfo Method { get; set; }

        public DependencyObject View { get; set; }
    }

    public static class MessageBinder
    {
        public static readonly Dictionary<string, Func<ActionExecutionContext, object>> SpecialValues =
            new Dictionary<string, Func<ActionExecutionContext, object>>(StringComparer.OrdinalIgnoreCase)
            {
                { "$eventArgs", c => c.EventArgs },
                { "$dataContext", c => c.Source?.DataContext },
                { "$source", c => c.Source },
                { "$view", c => c.View },
                { "$executionContext", c => c },
            };

        // Each parameter is filled from the special value of its name, else left at its default.
        public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters)
        {
            // A parameter with no special value gets its type's default here; Caliburn's
            // convention binding fills it from the view element of that name, read through the
            // convention's ParameterProperty.
            return requiredParameters.Select(parameter =>
                SpecialValues.TryGetValue("$" + parameter.Name, out var special) || SpecialValues.TryGetValue(parameter.Name, out special)
                    ? special(context)
                    : parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null).ToArray();
        }
    }

    public static class ViewModelBinder
    {
        // Shows each item through its own view (an items control bound by name with no template of its own).
        private static readonly DataTemplate DefaultItemTemplate = CreateDefaultItemTemplate();

        private static DataTemplate CreateDefaultItemTemplate()
        {
            var host = new FrameworkElementFactory(typeof(ContentControl));
            host.SetBinding(View.ModelProperty, new Binding());
            return new DataTemplate { VisualTree = host };
        }

        // Set on a view whose named elements were bound, so that a reused view is not bound (and wired) again.
        private static readonly DependencyProperty ConventionsAppliedProperty = DependencyProperty.RegisterAttached(
            "ConventionsApplied", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
                var namedRoot = (FrameworkElement)View.GetFirstNonGeneratedView(element);
                if (!(bool)namedRoot.GetValue(ConventionsAppliedProperty))
                {
                    namedRoot.SetValue(ConventionsAppliedProperty, true);
                    BindNamedElements(viewModel, namedRoot);
                }
            }

            (viewModel as IViewAware)?.AttachView(view, context);
        }

        // Named elements are bound to the property of their name, or call the method of their name
        // (guarded by a Can<Name> property) on their convention's event.
        private static void BindNamedElements(object viewModel, FrameworkElement view)
        {
            var modelType = viewModel.GetType();
            foreach (var element in NamedElements(view))
            {
                var convention = ConventionManager.GetElementConvention(element.GetType());
                var method = modelType.GetMethod(element.Name, BindingFlags.Public | BindingFlags.Instance);
                if (method != null && convention?.EventName != null)
                {
                    AttachAction(viewModel, element, method, convention.EventName, view);
                    continue;
                }

                var property = modelType.GetProperty(element.Name, BindingFlags.Public | BindingFlags.Instance);
                var bindableProperty = convention?.GetBindableProperty(element);
                // A property holding a value set in the view stays unbound here; Caliburn skips
                // only an already bound property and otherwise replaces such a value with its
                // binding.
                if (property == null || bindableProperty == null || element.ReadLocalValue(bindableProperty) != DependencyProperty.UnsetValue
                    || BindingOperations.IsDataBound(element, bindableProperty))
                {
                    continue;
                }

                // No converter is set, so a bool property bound to Visibility gets no conversion;
                // Caliburn adds a BooleanToVisibilityConverter for that case.
                element.SetBinding(bindableProperty, new Binding(element.Name)
                {
                    Mode = ModeFor(property),
                    UpdateSourceTrigger = element is TextBox ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.Default
                });

                var itemType = property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : typeof(object);
                if (element is ItemsControl items && bindableProperty == ItemsControl.ItemsSourceProperty && items.ItemTemplate == null
                    && items.ItemTemplateSelector == null && string.IsNullOrEmpty(items.DisplayMemberPath) && !itemType.IsValueType && itemType != typeof(string))
                {
                    items.ItemTemplate = DefaultItemTemplate;
                }

                // A selected item the view binds itself is left as it is.
                if (element is Selector && !BindingOperations.IsDataBound(element, Selector.SelectedItemProperty))
                {
                    // Selected is tried before Active and only a final s is cut, so Categories
                    // gives SelectedCategorie; Caliburn tries Active, Selected and Current,
                    // turning an ies ending into y.
                    var selected = modelType.GetProperty("Selected" + Singular(element.Name))
                                   ?? modelType.GetProperty("Active" + Singular(element.Name));
                    if (selected != null)
                    {
                        element.SetBinding(Selector.SelectedItemProperty, new Binding(selected.Name) { Mode = ModeFor(selected) });
                    }
                }
            }
        }

        // Two-way only to a property with a public setter (WPF refuses a two-way binding to any other).
        private static BindingMode ModeFor(PropertyInfo property) => property.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay;

        private static string Singular(string name) => name.EndsWith("s") ? name.Substring(0, name.Length - 1) : name;

        private static void AttachAction(object target, FrameworkElement element, MethodInfo method, string eventName, FrameworkElement view)
        {
            var eventInfo = element.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                return;
            }

            var guard = target.GetType().GetProperty("Can" + method.Name);
            if (guard != null)
            {
                element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Source = target });
            }

            var invoke = typeof(ViewModelBinder).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Static);
            var handlerType = eventInfo.EventHandlerType;
            var parameters = handlerType.GetMethod("Invoke").GetParameters()
                .Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var body = System.Linq.Expressions.Expression.Call(invoke,
                System.Linq.Expressions.Expression.Constant(new ActionExecutionContext { Source = element, Target = target, Method = method, View = view }),
                System.Linq.Expressions.Expression.Convert(parameters[1], typeof(object)));
            eventInfo.AddEventHandler(element, System.Linq.Expressions.Expression.Lambda(handlerType, body, parameters).Compile());
        }

        private static void Invoke(ActionExecutionContext context, object eventArgs)
        {
            context.EventArgs = eventArgs;
            // The return value is dropped, so a returned Task is not observed and an iterator
            // method's body never runs; Caliburn executes returned results as a coroutine.
            context.Method.Invoke(context.Target, MessageBinder.DetermineParameters(context, context.Method.GetParameters()));
        }

        // The logical children, and the elements that properties hold outside the logical tree (a docking's
        // DocumentHost, a drop-down's DropDownContent), each once.
        private static IEnumerable<FrameworkElement> NamedElements(DependencyObject root, HashSet<DependencyObject> seen = null)
        {
            seen = seen ?? new HashSet<DependencyObject> { root };
            var held = new List<DependencyObject>();
            var values = root.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                if (values.Current.Value is FrameworkElement value && value.Parent == null)
                {
                    held.Add(value);
                }
            }

            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>().Concat(held).Where(seen.Add).ToList())
            {
                if (child is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                {
                    yield return element;
                }

                // A nested user control binds its own named elements.
                if (child is UserControl)
                {
                    continue;
                }

                foreach (var nested in NamedElements(child, seen))
                {
                    yield return nested;
                }
            }
        }
    }
}
