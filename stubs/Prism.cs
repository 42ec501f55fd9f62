// Stand-in for Prism, which no registry serves here: change notification and commands for the view
// models, and, plain, the WPF start that calls the application's overrides in Prism's order. The
// start has no container logic: it creates what is resolved and ignores what is registered.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand(Action execute) : ICommand
    {
        /// <summary>
        /// Handlers are dropped here, so no subscriber is ever notified, whereas Prism's
        /// DelegateCommand keeps them and raises the event on RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => execute();
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
        void Register<T>();

        void RegisterSingleton<T>();

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }
}

namespace Prism.Modularity
{
    public enum InitializationMode
    {
        WhenAvailable
    }

    public interface IModuleCatalog
    {
        void AddModule<TModule>(InitializationMode mode);
    }
}

namespace Prism.Navigation.Regions
{
    public interface IRegionManager
    {
    }

    public class RegionAdapterMappings
    {
        public void RegisterMapping<TControl>(object adapter)
        {
        }
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; } = new PlainHost();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            RegisterTypes((IContainerRegistry)Container);
            ConfigureModuleCatalog((IModuleCatalog)Container);
            ConfigureRegionAdapterMappings(new RegionAdapterMappings());
            MainWindow = CreateShell();
            MainWindow.Show();
            InitializeModules();
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
        }

        protected virtual void InitializeModules()
        {
        }

        private class PlainHost : IContainerProvider, IContainerRegistry, IModuleCatalog, IRegionManager
        {
            /// <summary>
            /// A type the host does not implement is built with its parameterless constructor, so
            /// one without such a constructor throws here, where Prism's Unity container would
            /// build it by constructor injection.
            /// </summary>
            public T Resolve<T>() => this is T host ? host : Activator.CreateInstance<T>();

            public void Register<T>()
            {
            }

            public void RegisterSingleton<T>()
            {
            }

            public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
            {
            }

            public void AddModule<TModule>(InitializationMode mode)
            {
            }
        }
    }
}
