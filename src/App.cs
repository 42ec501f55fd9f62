/*
 * Bootstraps the Prism WPF tester application. The constructor sets up logging, the hardware
 * service registration and the test executive startup before Prism's startup sequence runs. The
 * overrides then register services, add the UniformGrid region adapter and the test manager UI
 * module, create the main window as the shell and add a settings view. Prism calls RegisterTypes
 * before the module catalog, region adapters and shell, and calls InitializeModules last.
 */
using IDEA.CommonModels;
using IDEA.Hardware.Services;
using IDEA.Hardware.Services.Factories;
using IDEA.Logging;
using IDEA.TestExecutive.App.Modularity;
using IDEA.TestExecutive.App.Startup;
using IDEA.TestExecutive.App.Views;
using IDEA.UI.Wpf.RegionAdapters;
using iDEA.TestExecutive.Example.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;
using Prism.Unity;
using System.Windows;
using System.Windows.Controls.Primitives;
using IDEA.TestExecutive.Interfaces;
using IDEA.TestExecutive.App.ScriptChanger;
using iDEA.TestExecutive.Example.Services;
using IDEA.TestExecutive.App.Extensions;

namespace iDEA.TestExecutive.Example;
public partial class App : PrismApplication
{
    #region Constructors
    public App()
    {
        IDEASerilog.InitializeSerilog();

        // Maps the ChromaSenseHub device type to ChromaSenseService, so the factory has a service
        // type for that device before anything is resolved.
        HardwareServiceFactory.Register<ChromaSenseService>(HardwareDeviceType.ChromaSenseHub);

        TestExecutiveAppStartup.Initialize(null);
    }
    #endregion

    #region Methods
    protected override Window CreateShell() => Container.Resolve<MainWindow>();

    protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
    {
        base.ConfigureRegionAdapterMappings(regionAdapterMappings);
        regionAdapterMappings.RegisterMapping<UniformGrid>(Container.Resolve<UniformGridRegionAdapter>());
    }

    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        base.ConfigureModuleCatalog(moduleCatalog);
        moduleCatalog.AddModule<TestManagerUIModule>(InitializationMode.WhenAvailable);
    }

    protected override void InitializeModules()
    {
        base.InitializeModules();

        // Runs after base module initialization, so the modules are initialized before the
        // JupiterSettings view is added to the settings region.
        Container.Resolve<IRegionManager>().RegisterSettingsRegionView(nameof(JupiterSettings));
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        TestManagerModule.RegisterTypes(containerRegistry);

        containerRegistry.RegisterSingleton<IScriptChanger, ScriptChangerSingleNest>();

        // Registered as a singleton, so the main window view model and every test manager it is
        // handed to share one object.
        containerRegistry.RegisterSingleton<PositionChangerService>();

        // register all settings
        containerRegistry.Register<JupiterSettings>();
    }
    #endregion

}
