// Stand-in for Caliburn.Micro's screen model (3.x shape): activation, deactivation, close guards,
// attached views and the one-active-item conductor. Runs without WPF; the view side is in View.cs.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();

        event EventHandler<ActivationEventArgs> Activated;
    }

    public interface IDeactivate
    {
        event EventHandler<DeactivationEventArgs> AttemptingDeactivation;

        void Deactivate(bool close);

        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public interface IGuardClose
    {
        void CanClose(Action<bool> callback);
    }

    public interface IClose
    {
        void TryClose(bool? dialogResult = null);
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IViewAware
    {
        void AttachView(object view, object context = null);

        object GetView(object context = null);

        event EventHandler<ViewAttachedEventArgs> ViewAttached;
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, IClose, INotifyPropertyChangedEx
    {
    }

    public interface IConductor
    {
        void ActivateItem(object item);

        void DeactivateItem(object item, bool close);
    }

    public class ActivationEventArgs : EventArgs
    {
        public bool WasInitialized { get; set; }
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    public class ViewAttachedEventArgs : EventArgs
    {
        public object View { get; set; }

        public object Context { get; set; }
    }

    public class ViewAware : PropertyChangedBase, IViewAware
    {
        public static readonly object DefaultContext = new object();

        public ViewAware()
        {
            Views = new Dictionary<object, object>();
        }

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        protected IDictionary<object, object> Views { get; }

        // The view is kept (a window generated around it, which TryClose closes); the screen is told of the view inside.
        public virtual void AttachView(object view, object context = null)
        {
            Views[context ?? DefaultContext] = view;
            view = View.GetFirstNonGeneratedView(view);
            OnViewAttached(view, context);
            ViewAttached?.Invoke(this, new ViewAttachedEventArgs { View = view, Context = context });

            // A WPF view reports Loaded; any other view counts as loaded and ready at once.
            if (!View.WhenLoaded(view, () => { OnViewLoaded(view); OnViewReady(view); }))
            {
                OnViewLoaded(view);
                OnViewReady(view);
            }
        }

        protected virtual void OnViewAttached(object view, object context)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        protected virtual void OnViewReady(object view)
        {
        }

        public virtual object GetView(object context = null)
        {
            Views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }
    }

    public class Screen : ViewAware, IScreen, IChild
    {
        private string _displayName;
        private object _parent;
        private bool _isActive;
        private bool _isInitialized;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public virtual object Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                NotifyOfPropertyChange();
            }
        }

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            private set
            {
                _isInitialized = value;
                NotifyOfPropertyChange();
            }
        }

        public virtual event EventHandler<ActivationEventArgs> Activated;

        public virtual event EventHandler<DeactivationEventArgs> AttemptingDeactivation;

        public virtual event EventHandler<DeactivationEventArgs> Deactivated;

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }

            var initialized = false;
            if (!IsInitialized)
            {
                IsInitialized = initialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();
            Activated?.Invoke(this, new ActivationEventArgs { WasInitialized = initialized });
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (IsActive || (IsInitialized && close))
            {
                AttemptingDeactivation?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
                IsActive = false;
                OnDeactivate(close);
                Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });

                if (close)
                {
                    Views.Clear();
                }
            }
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        // Closes through the parent conductor, else through the attached view (a window).
        public virtual void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
            {
                conductor.DeactivateItem(this, true);
                return;
            }

            // Only a window found from a view is closed; a view with an IsOpen property, such as a
            // popup, stays open in this stub, while Caliburn sets IsOpen to false.
            foreach (var view in Views.Values)
            {
                if (View.TryCloseWindow(view, dialogResult))
                {
                    return;
                }
            }
        }
    }

    public class Conductor<T> : Screen, IConductor where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get => _activeItem;
            set => ActivateItem(value);
        }

        public virtual void ActivateItem(T item)
        {
            if (item != null && item.Equals(ActiveItem))
            {
                if (IsActive)
                {
                    (item as IActivate)?.Activate();
                }

                return;
            }

            if (_activeItem is IGuardClose guard)
            {
                guard.CanClose(canClose =>
                {
                    if (canClose)
                    {
                        ChangeActiveItem(item, true);
                    }
                });
            }
            else
            {
                ChangeActiveItem(item, true);
            }
        }

        public virtual void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
            {
                return;
            }

            // Only a close asks the item's CanClose here; Caliburn's single-item conductor runs
            // its close strategy before a plain deactivation too.
            if (close && item is IGuardClose guard)
            {
                guard.CanClose(canClose =>
                {
                    if (canClose)
                    {
                        ChangeActiveItem(null, true);
                    }
                });
            }
            else
            {
                ChangeActiveItem(null, close);
            }
        }

        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            (_activeItem as IDeactivate)?.Deactivate(closePrevious);

            if (newItem is IChild child)
            {
                child.Parent = this;
            }

            // The new item is stored before it is activated, so during its activation ActiveItem
            // already returns it; Caliburn activates first and stores afterwards, and sets Parent
            // only when it differs.
            _activeItem = newItem;
            if (IsActive)
            {
                (newItem as IActivate)?.Activate();
            }

            NotifyOfPropertyChange(nameof(ActiveItem));
        }

        void IConductor.ActivateItem(object item) => ActivateItem((T)item);

        void IConductor.DeactivateItem(object item, bool close) => DeactivateItem((T)item, close);

        public override void CanClose(Action<bool> callback)
        {
            if (_activeItem is IGuardClose guard)
            {
                guard.CanClose(callback);
            }
            else
            {
                callback(true);
            }
        }

        protected override void OnActivate()
        {
            (_activeItem as IActivate)?.Activate();
        }

        protected override void OnDeactivate(bool close)
        {
            (_activeItem as IDeactivate)?.Deactivate(close);
        }
    }
}
