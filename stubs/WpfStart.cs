// Plain stand-in for the framework's WPF start (IDEA.TestExecutive.App.*, IDEA.UI.Wpf, IDEA.Logging),
// which cannot run here: the startup, modules, script changer, settings view and main window only
// let the program's own start compile and run its overrides.
using Prism.Ioc;
using Prism.Navigation.Regions;

namespace IDEA.Logging
{
    public static class IDEASerilog
    {
        public static void InitializeSerilog()
        {
        }
    }
}

namespace IDEA.TestExecutive.App.Startup
{
    public static class TestExecutiveAppStartup
    {
        public static void Initialize(string[]? args)
        {
        }
    }
}

namespace IDEA.TestExecutive.App.Modularity
{
    public class TestManagerUIModule
    {
    }

    public static class TestManagerModule
    {
        public static void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}

namespace IDEA.TestExecutive.Interfaces
{
    public interface IScriptChanger
    {
    }
}

namespace IDEA.TestExecutive.App.ScriptChanger
{
    public class ScriptChangerSingleNest : IDEA.TestExecutive.Interfaces.IScriptChanger
    {
    }
}

namespace IDEA.TestExecutive.App.Extensions
{
    public static class RegionManagerExtensions
    {
        public static void RegisterSettingsRegionView(this IRegionManager regionManager, string viewName)
        {
        }
    }
}

namespace IDEA.TestExecutive.App.Views
{
    public class JupiterSettings : System.Windows.Controls.UserControl
    {
    }
}

namespace IDEA.TestExecutive.App.Window
{
    public class TesterMetroWindow : System.Windows.Window
    {
    }
}

namespace IDEA.UI.Wpf.RegionAdapters
{
    public class UniformGridRegionAdapter
    {
    }
}
