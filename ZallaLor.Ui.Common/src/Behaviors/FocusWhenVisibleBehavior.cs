/*
 * Moves keyboard focus to the attached element when it loads and again each time its visibility
 * changes. Both events go through one check, so an element revealed later takes focus without
 * extra wiring. Detaching removes both handlers.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace ZallaLor.Ui.Common.Behaviors
{
    public class FocusWhenVisibleBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += Loaded;
            AssociatedObject.IsVisibleChanged += VisibleChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= Loaded;
            AssociatedObject.IsVisibleChanged -= VisibleChanged;
        }

        private void Loaded(object sender, RoutedEventArgs e)
        {
            TryFocus();
        }

        private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TryFocus();
        }

        private void TryFocus()
        {
            // IsVisible is false when any ancestor is hidden, so focus needs both the element's
            // own Visibility and its effective visibility. IsVisibleChanged also fires on hiding,
            // and this check filters that out.
            if (this.AssociatedObject.Visibility == Visibility.Visible
                && this.AssociatedObject.IsVisible)
            {
                this.AssociatedObject.Focus();
            }
        }
    }
}
