// Stand-in for Caliburn.Micro's Execute and IoC: UI-thread marshalling (the bootstrapper installs the
// WPF dispatcher; without one, actions run on the calling thread) and the service locator hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public static class Execute
    {
        private static Action<Action> _executor = action => action();

        public static void SetUIThreadMarshaller(Action<Action> marshaller)
        {
            _executor = marshaller ?? (action => action());
        }

        public static void OnUIThread(this Action action)
        {
            _executor(action);
        }

        public static Task OnUIThreadAsync(this Action action)
        {
            return Task.Run(() => _executor(action));
        }
    }

    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) =>
            throw new InvalidOperationException("IoC is not initialized.");

        public static Func<Type, IEnumerable<object>> GetAllInstances = service =>
            throw new InvalidOperationException("IoC is not initialized.");

        public static Action<object> BuildUp = instance =>
            throw new InvalidOperationException("IoC is not initialized.");

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }

        public static IEnumerable<T> GetAll<T>()
        {
            return GetAllInstances(typeof(T)).Cast<T>();
        }
    }

    public interface ILog
    {
        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(Exception exception);
    }
}
