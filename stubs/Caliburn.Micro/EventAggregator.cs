// Stand-in for Caliburn.Micro's event aggregator (3.x shape): subscribers are held weakly and every
// IHandle<T> whose T fits the message's type gets it, marshalled as the publisher asks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        bool HandlerExistsFor(Type messageType);

        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        void Publish(object message, Action<Action> marshal);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<Handler> _handlers = new List<Handler>();

        public virtual bool HandlerExistsFor(Type messageType)
        {
            lock (_handlers)
            {
                return _handlers.Any(handler => handler.Handles(messageType) && !handler.IsDead);
            }
        }

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (_handlers)
            {
                if (_handlers.Any(handler => handler.Matches(subscriber)))
                {
                    return;
                }

                _handlers.Add(new Handler(subscriber));
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (_handlers)
            {
                _handlers.RemoveAll(handler => handler.Matches(subscriber));
            }
        }

        public virtual void Publish(object message, Action<Action> marshal)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (marshal == null)
            {
                throw new ArgumentNullException(nameof(marshal));
            }

            Handler[] toNotify;
            lock (_handlers)
            {
                toNotify = _handlers.ToArray();
            }

            marshal(() =>
            {
                var messageType = message.GetType();
                var dead = toNotify.Where(handler => !handler.Handle(messageType, message)).ToList();
                if (dead.Any())
                {
                    lock (_handlers)
                    {
                        dead.ForEach(handler => _handlers.Remove(handler));
                    }
                }
            });
        }

        private class Handler
        {
            private readonly WeakReference _reference;
            private readonly Dictionary<Type, MethodInfo> _supportedHandlers = new Dictionary<Type, MethodInfo>();

            public Handler(object handler)
            {
                _reference = new WeakReference(handler);

                foreach (var @interface in handler.GetType().GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHandle<>)))
                {
                    var messageType = @interface.GetGenericArguments()[0];
                    _supportedHandlers[messageType] = @interface.GetMethod("Handle");
                }
            }

            public bool IsDead => _reference.Target == null;

            public bool Matches(object instance) => _reference.Target == instance;

            public bool Handles(Type messageType) => _supportedHandlers.Keys.Any(type => type.IsAssignableFrom(messageType));

            // Returns false once the subscriber has been collected.
            public bool Handle(Type messageType, object message)
            {
                var target = _reference.Target;
                if (target == null)
                {
                    return false;
                }

                foreach (var pair in _supportedHandlers)
                {
                    if (pair.Key.IsAssignableFrom(messageType))
                    {
                        try
                        {
                            pair.Value.Invoke(target, new[] { message });
                        }
                        catch (TargetInvocationException ex) when (ex.InnerException != null)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }

                return true;
            }
        }
    }

    public static class EventAggregatorExtensions
    {
        public static void Publish(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        public static void PublishOnCurrentThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => action());
        }

        public static void PublishOnBackgroundThread(this IEventAggregator eventAggregator, object message)
        {
            // Task.Factory.StartNew here runs on the current task scheduler, whereas
            // Caliburn.Micro passes TaskScheduler.Default, so inside a task on another scheduler
            // this stub does not move the handlers onto a pool thread.
            eventAggregator.Publish(message, action => Task.Factory.StartNew(action));
        }

        public static Task PublishOnBackgroundThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            var tasks = new List<Task>();
            eventAggregator.Publish(message, action => tasks.Add(Task.Run(action)));
            return Task.WhenAll(tasks);
        }

        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        public static Task PublishOnUIThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            Task task = null;
            eventAggregator.Publish(message, action => task = action.OnUIThreadAsync());
            return task;
        }
    }
}
