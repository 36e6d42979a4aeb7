// Stand-in for Caliburn.Micro's window manager (WPF): locates the view of a model by name, wraps it in a
// Window when it is none (marked generated, so the view inside is bound), binds it, and ties the window's
// life to the model's activation and close guard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        public virtual void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            // Caliburn.Micro also marks a popup as generated, as is done for wrapped windows
            // below; this stub leaves View.IsGenerated unset on the popup.
            var popup = new Popup { Child = view, Placement = PlacementMode.MousePoint, AllowsTransparency = true };
            ViewModelBinder.Bind(rootModel, popup, null);
            ApplySettings(popup, settings);
            (rootModel as IActivate)?.Activate();
            if (rootModel is IDeactivate deactivatable)
            {
                popup.Closed += (sender, e) => deactivatable.Deactivate(true);
            }

            popup.IsOpen = true;
            popup.CaptureMouse();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);

            // Caliburn.Micro binds the title to DisplayName only while the window's Title is still
            // empty; this stub binds it even over a title the view set itself.
            if (rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(view, Window.TitleProperty))
            {
                view.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.TwoWay });
            }

            ApplySettings(view, settings);
            new WindowConductor(rootModel, view);
            return view;
        }

        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                var owner = InferOwnerOf(window);
                if (owner != null && isDialog)
                {
                    window.Owner = owner;
                }

                return window;
            }

            window = new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.SetValue(View.IsGeneratedProperty, true);

            var inferredOwner = InferOwnerOf(window);
            if (inferredOwner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = inferredOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;
        }

        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            Window active = null;
            foreach (Window candidate in application.Windows)
            {
                if (candidate.IsActive)
                {
                    active = candidate;
                }
            }

            active = active ?? (PresentationSource.FromVisual(application.MainWindow) == null ? null : application.MainWindow);
            return active == window ? null : active;
        }

        // Settings name properties of the window (or popup) and their values.
        private static void ApplySettings(object target, IDictionary<string, object> settings)
        {
            if (settings == null)
            {
                return;
            }

            foreach (var pair in settings)
            {
                target.GetType().GetProperty(pair.Key)?.SetValue(target, pair.Value, null);
            }
        }

        private class WindowConductor
        {
            private readonly object _model;
            private readonly Window _view;
            private bool _deactivatingFromView;
            private bool _actuallyClosing;

            public WindowConductor(object model, Window view)
            {
                _model = model;
                _view = view;

                (model as IActivate)?.Activate();

                if (model is IDeactivate deactivatable)
                {
                    view.Closed += Closed;
                    deactivatable.Deactivated += Deactivated;
                }

                if (model is IGuardClose)
                {
                    view.Closing += Closing;
                }
            }

            private void Closed(object sender, EventArgs e)
            {
                _view.Closed -= Closed;
                _view.Closing -= Closing;
                ((IDeactivate)_model).Deactivated -= Deactivated;
                // When the model closed itself, Caliburn.Micro skips this deactivation. This stub
                // has no such check, so the window closing from Deactivated reaches this line and
                // calls Deactivate(true) on the model a second time.
                _deactivatingFromView = true;
                ((IDeactivate)_model).Deactivate(true);
                _deactivatingFromView = false;
            }

            private void Deactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed || _deactivatingFromView)
                {
                    return;
                }

                ((IDeactivate)_model).Deactivated -= Deactivated;
                _actuallyClosing = true;
                _view.Close();
                _actuallyClosing = false;
            }

            private void Closing(object sender, CancelEventArgs e)
            {
                if (e.Cancel || _actuallyClosing)
                {
                    _actuallyClosing = false;
                    return;
                }

                var runningAsync = false;
                var shouldEnd = false;
                ((IGuardClose)_model).CanClose(canClose =>
                {
                    // The guard's answer is handled on whatever thread the callback runs on.
                    // Caliburn.Micro marshals it to the UI thread before touching the window.
                    if (runningAsync && canClose)
                    {
                        _actuallyClosing = true;
                        _view.Close();
                    }
                    else
                    {
                        e.Cancel = !canClose;
                    }

                    shouldEnd = true;
                });

                if (shouldEnd)
                {
                    return;
                }

                // The guard answers later: cancel now and close when it allows.
                runningAsync = e.Cancel = true;
            }
        }
    }

    public class BootstrapperBase
    {
        private bool _isInitialized;

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            var application = Application.Current;
            if (application != null)
            {
                Execute.SetUIThreadMarshaller(action =>
                {
                    if (application.Dispatcher.CheckAccess())
                    {
                        action();
                    }
                    else
                    {
                        application.Dispatcher.Invoke(action);
                    }
                });
                application.Startup += OnStartup;
                application.Exit += OnExit;
                application.DispatcherUnhandledException += OnUnhandledException;
            }

            AssemblySource.Instance.Clear();
            AssemblySource.Instance.AddRange(SelectAssemblies());
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual void Configure()
        {
        }

        protected virtual IEnumerable<System.Reflection.Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual object GetInstance(Type service, string key)
        {
            // Caliburn.Micro swaps IWindowManager for WindowManager before creating the instance.
            // This stub does not, so IoC.Get<IWindowManager>(), as used by DisplayRootViewFor,
            // throws here unless a subclass overrides this method.
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
        }

        protected void DisplayRootViewFor(Type viewModelType, IDictionary<string, object> settings = null)
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(viewModelType, null), null, settings);
        }

        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            DisplayRootViewFor(typeof(TViewModel), settings);
        }
    }
}
