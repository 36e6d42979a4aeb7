// Stand-in for Caliburn.Micro.Autofac's AutofacBootstrapper<TRootViewModel>: starts on construction,
// registers the window manager, the event aggregator (one for the run), the root view model and the views,
// lets the application add its registrations, builds the container and hands it to IoC; the root
// view model's view is shown at startup unless the application shows its own; objects that handle events
// can be subscribed to the event aggregator as the container creates them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac;

namespace Caliburn.Micro.Autofac
{
    public class AutofacBootstrapper<TRootViewModel> : BootstrapperBase
    {
        private bool _displayRootView;

        public AutofacBootstrapper()
        {
            Initialize();
        }

        protected IContainer Container { get; private set; }

        // When set, each object the container activates that handles events is subscribed to the event aggregator.
        public bool AutoSubscribeEventAggregatorHandlers { get; set; }

        protected override void Configure()
        {
            ConfigureBootstrapper();

            var builder = new ContainerBuilder();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterType<TRootViewModel>().AsSelf();
            // The views of the application's assemblies, so that a view taking services in its constructor is made.
            builder.RegisterAssemblyTypes(AssemblySource.Instance.ToArray()).Where(type => type.Name.EndsWith("View")).AsSelf();
            ConfigureContainer(builder);
            if (AutoSubscribeEventAggregatorHandlers)
            {
                // Runs after the registrations above are in the registry.
                builder.RegisterCallback(registry =>
                {
                    foreach (var registration in registry.Registrations)
                    {
                        registration.Activated += (sender, e) =>
                        {
                            if (e.Instance is IHandle)
                            {
                                e.Context.Resolve<IEventAggregator>().Subscribe(e.Instance);
                            }
                        };
                    }
                });
            }

            Container = builder.Build();
        }

        protected virtual void ConfigureBootstrapper()
        {
        }

        protected virtual void ConfigureContainer(ContainerBuilder builder)
        {
        }

        // Asks for the root view model's view at startup; the flag names whether a shell view is
        // searched for instead, which this stand-in does not do.
        protected void DisplayRootViewForBootstrapper(bool autoLocateIShellViewForCurrentAssemblyWhichInheritFromILayoutShell)
        {
            _displayRootView = true;
        }

        protected override object GetInstance(Type service, string key)
        {
            return string.IsNullOrEmpty(key) ? Container.Resolve(service) : Container.ResolveNamed(key, service);
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return (IEnumerable<object>)Container.Resolve(typeof(IEnumerable<>).MakeGenericType(service));
        }

        protected override void BuildUp(object instance)
        {
            Container.InjectProperties(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            if (_displayRootView)
            {
                DisplayRootViewFor<TRootViewModel>();
            }
        }
    }
}
