// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served by the NuGet registry here): behaviours
// attached to an element through Interaction.Behaviors. The collection is a Freezable held on the
// element, so bindings on a behaviour reach the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Something that adds to an element while attached to it.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        private protected DependencyObject Target { get; private set; }

        /// <summary>
        /// Attaches to the element.
        /// </summary>
        public void Attach(DependencyObject target)
        {
            Target = target;
            OnAttached();
        }

        /// <summary>
        /// Detaches from the element.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            Target = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)Target;
    }

    /// <summary>
    /// The behaviours of one element; each is attached when added and detached when removed.
    /// </summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        public BehaviorCollection(DependencyObject owner)
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
                {
                    behavior.Detach();
                }
                foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                {
                    behavior.Attach(owner);
                }
            };
        }
    }

    /// <summary>
    /// Interaction.Behaviors, the attached behaviours of an element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(ShadowBehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
