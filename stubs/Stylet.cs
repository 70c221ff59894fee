// Stand-in for Stylet and StyletIoC (not served by the NuGet registry here): written from this
// project's callers, with only the members they use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet.Xaml")]

namespace Stylet
{
    /// <summary>
    /// Raises PropertyChanged for the properties of a view model.
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells the bindings that a property has changed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and tells the bindings, when the value differs.
        /// </summary>
        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// A view model with a name to show.
    /// </summary>
    public class Screen : PropertyChangedBase
    {
        private string _displayName;

        /// <summary>
        /// The name the view shows as its title.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set => SetAndNotify(ref _displayName, value);
        }
    }

    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the view of a view model in a window of its own.
        /// </summary>
        void ShowWindow(object viewModel);
    }

    /// <summary>
    /// Finds a view model's view by name (XxxViewModel to XxxView) and shows it.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public void ShowWindow(object viewModel)
        {
            Type modelType = viewModel.GetType();
            Type viewType = modelType.Assembly.GetType(modelType.FullName.Replace("ViewModel", "View"), true);
            Window view = (Window)Activator.CreateInstance(viewType);
            view.DataContext = viewModel;
            view.Show();
        }
    }
}

namespace Stylet.Xaml
{
    /// <summary>
    /// {s:Action Method}: a command that calls Method on the element's DataContext, enabled by its
    /// CanMethod property where there is one.
    /// </summary>
    public class ActionExtension : MarkupExtension
    {
        public ActionExtension(string method)
        {
            Method = method;
        }

        /// <summary>
        /// The name of the view model's method.
        /// </summary>
        public string Method { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            return new ActionCommand((FrameworkElement)target.TargetObject, Method);
        }
    }

    /// <summary>
    /// The command behind {s:Action}; it re-checks its guard whenever the view model raises it.
    /// </summary>
    internal class ActionCommand : ICommand
    {
        private readonly FrameworkElement _element;
        private readonly string _method;
        private INotifyPropertyChanged _subject;

        public ActionCommand(FrameworkElement element, string method)
        {
            _element = element;
            _method = method;
            element.DataContextChanged += (sender, e) => Watch(e.NewValue);
            Watch(element.DataContext);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            object target = _element.DataContext;
            PropertyInfo guard = target?.GetType().GetProperty("Can" + _method);
            return target != null && (guard == null || (bool)guard.GetValue(target));
        }

        public void Execute(object parameter)
        {
            object target = _element.DataContext;
            target.GetType().GetMethod(_method, Type.EmptyTypes).Invoke(target, null);
        }

        private void Watch(object dataContext)
        {
            if (_subject != null)
            {
                _subject.PropertyChanged -= OnSubjectPropertyChanged;
            }
            _subject = dataContext as INotifyPropertyChanged;
            if (_subject != null)
            {
                _subject.PropertyChanged += OnSubjectPropertyChanged;
            }
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSubjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Can" + _method)
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace StyletIoC
{
    /// <summary>
    /// Hands out one instance of each type.
    /// </summary>
    public interface IContainer
    {
        T Get<T>();

        object Get(Type type);
    }

    /// <summary>
    /// Builds each class through its widest public constructor from what it holds, and keeps one
    /// instance per type; it holds itself as IContainer.
    /// </summary>
    public class Container : IContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public Container()
        {
            Add<IContainer>(this);
        }

        /// <summary>
        /// Holds the instance to hand out for T.
        /// </summary>
        public void Add<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public T Get<T>() => (T)Get(typeof(T));

        public object Get(Type type)
        {
            if (!_instances.TryGetValue(type, out object instance))
            {
                ConstructorInfo constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                instance = constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
                _instances[type] = instance;
            }
            return instance;
        }
    }
}
