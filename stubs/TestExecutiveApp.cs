// Stand-in for the framework's tester application (IDEA.TestExecutive.App.*, IDEA.UI.Wpf.*): the
// main-window view model base that calls its overrides, the toolbar, the status items and the
// barcode service, in plain .NET so that the view model runs without WPF. The save dialog is plain:
// it answers with a file of the default name in the temp folder, or with what a test sets.
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using IDEA.TestExecutive.App.Models;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Enums;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.Tests;
using IDEA.UI.Wpf.Interfaces;
using IDEA.UI.Wpf.Models;
using IDEA.UI.Wpf.Services;
using MahApps.Metro.IconPacks;
using Prism.Mvvm;

namespace IDEA.TestExecutive.App.Services
{
    public class AcceptRejectService
    {
    }

    public class BarcodeService
    {
        public event Action<string>? RawReceived;

        public void InjectRaw(string raw) => RawReceived?.Invoke(raw);
    }
}

namespace IDEA.TestExecutive.App.Models
{
    public record TesterMainWindowInitialization(AcceptRejectService AcceptRejectService);
}

namespace IDEA.TestExecutive.App.ViewModels
{
    public class TesterMainWindowViewModel : BindableBase
    {
        public TesterMainWindowViewModel(TesterMainWindowInitialization initData, TestManagerMode mode)
        {
            InitData = initData;
            CreateTestManagers();
            AddTestManagerServices(TestManagerService.TestManagers);
            AddTestMethodPackage(TestManagerService.TestManagers);
            AddCustomToolbarItems(ToolbarService);
            AddCustomSettingItems(new SettingsService());
        }

        public TesterMainWindowInitialization InitData { get; }
        public TestManagerService TestManagerService { get; } = new();
        public SimpleToolbarService ToolbarService { get; } = new();
        public ObservableCollection<object> CustomStatusItems { get; } = [];

        protected virtual void CreateTestManagers()
        {
        }

        protected virtual void AddTestManagerServices(IEnumerable<TestManager> testManagers)
        {
        }

        protected virtual void AddTestMethodPackage(IEnumerable<TestManager> testManagers)
        {
        }

        protected virtual void AddCustomToolbarItems(SimpleToolbarService toolbarService)
        {
        }

        protected virtual void AddCustomSettingItems(SettingsService settingsService)
        {
        }
    }
}

namespace IDEA.TestExecutive.App.Utilities
{
    public static class DialogServiceWrapper
    {
        /// <summary>
        /// What the user picks, set by a test: an empty string for Cancel; while null the dialog
        /// answers with the default name in the temp folder.
        /// </summary>
        public static string? Answer { get; set; }

        public static string RaiseSaveFileDialog(string title, string extension, string defaultName, bool overwritePrompt) =>
            Answer ?? Path.Combine(Path.GetTempPath(), $"{defaultName}.{extension}");
    }
}

namespace IDEA.TestExecutive.App.Properties
{
    public static class Resource
    {
        public static string Cancel => "Cancel";
    }
}

namespace IDEA.UI.Wpf.Interfaces
{
    public class SettingsService
    {
    }
}

namespace IDEA.UI.Wpf.Models
{
    public record ToolbarItemModel(object Icon, string Title, ICommand Command);
}

namespace IDEA.UI.Wpf.Services
{
    public class SimpleToolbarService
    {
        public List<ToolbarItemModel> Items { get; } = [];

        public void AddItem(ToolbarItemModel item) => Items.Add(item);
    }
}

namespace IDEA.UI.Wpf.StatusBar
{
    public record IconLabelItem(string Label, PackIconCodicons Icon, bool IsVisible);

    public record SeparatorItem;
}
