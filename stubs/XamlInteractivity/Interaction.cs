// Stands in for Microsoft.Xaml.Interactivity.Interaction (XAML Behaviors SDK, not served).
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// The Interaction.Behaviors attached collection: setting it on an element attaches its
    /// behaviors to that element and detaches those of the collection it replaces.
    /// </summary>
    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static void SetBehaviors(DependencyObject obj, BehaviorCollection value)
        {
            obj.SetValue(BehaviorsProperty, value);
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldBehaviors = e.OldValue as BehaviorCollection;
            if (oldBehaviors != null) oldBehaviors.Detach();
            var newBehaviors = e.NewValue as BehaviorCollection;
            if (newBehaviors != null) newBehaviors.Attach(d);
        }
    }
}
