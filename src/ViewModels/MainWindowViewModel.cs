/*
 * Main window view model for the example tester. It runs the base tester view model in explicit
 * test manager mode with one manager. It gives the managers the position changer, accept/reject
 * and lock services and the Selrozo220D test methods, and adds two toolbar buttons. One button
 * injects a fixed raw serial into the barcode service. The other asks for a backup file, then
 * backs up and deletes previous test runs on a worker thread behind an indeterminate progress
 * dialog.
 */
using IDEA.CommonModels.Database;
using IDEA.Settings.Database;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.ViewModels;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Enums;
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.App.Utilities;
using IDEA.TestExecutive.App.Properties;
using IDEA.UI.Wpf.Interfaces;
using IDEA.UI.Wpf.Models;
using IDEA.UI.Wpf.Services;
using IDEA.UI.Wpf.StatusBar;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using Serilog;
using iDEA.TestExecutive.Example.Tests;
using IDEA.TestExecutive.Tests;
using iDEA.TestExecutive.Example.Services;
using IDEA.TestExecutive.Core.Models;
using IDEA.TestExecutive.App.Models;
using IDEA.TestRuns.DB;

namespace iDEA.TestExecutive.Example.ViewModels;

public class MainWindowViewModel : TesterMainWindowViewModel
{
    #region Properties
    public IDialogCoordinator DialogCoordinator { get; }

    private string _title = "EXAMPLE Tester";

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public BarcodeService BarcodeService { get; }
    #endregion
    /// <summary>
    /// Holds the cleanup progress dialog. CleanupTestResults sets it when it opens the dialog, then
    /// uses it to update and close it.
    /// </summary>
    private ProgressDialogController? _backupController;

    public MainWindowViewModel(TesterMainWindowInitialization initData,
        PositionChangerService positionChangerService,
        BarcodeService barcodeService)
        : base(initData, TestManagerMode.Explicit)
    {
        CustomStatusItems.Add(new IconLabelItem("item 1", new PackIconCodicons() { Kind = PackIconCodiconsKind.SaveAll }, true));
        CustomStatusItems.Add(new SeparatorItem());
        DialogCoordinator = MahApps.Metro.Controls.Dialogs.DialogCoordinator.Instance;

        // Each existing manager gets the shared position changer service and its own new
        // Selrozo220DTestMethods instance.
        foreach (var manager in TestManagerService.TestManagers)
        {
            manager.AddOrReplaceService(positionChangerService);
            manager.RegisterTestMethods(new Selrozo220DTestMethods());
        }

        BarcodeService = barcodeService;

        OrderedVirtualNestExample.Configure(TestManagerService);
    }
    #region Methods
    protected override void CreateTestManagers()
    {
        // Creates one explicit manager, matching the TestManagerMode.Explicit passed to the base
        // constructor.
        TestManagerService.CreateExplicitTestManagers(1);
    }

    protected override void AddTestManagerServices(IEnumerable<TestManager> testManagers)
    {
        foreach (var manager in testManagers)
        {
            manager.AddOrReplaceService(InitData.AcceptRejectService);
            // Every manager gets the same LockService.Instance and the same accept/reject service
            // taken from InitData.
            manager.AddOrReplaceService(LockService.Instance);
        }
    }

    protected override void AddTestMethodPackage(IEnumerable<TestManager> testManagers)
    {
        // If you want to manually add a test method package instead of read them automatically from the Packages folder
    }

    protected override void AddCustomToolbarItems(SimpleToolbarService toolbarService)
    {
        toolbarService.AddItem(new ToolbarItemModel(new PackIconCodicons() { Kind = PackIconCodiconsKind.ClearAll }, "Clear all results",
            new DelegateCommand(CleanupTestResults)));
        toolbarService.AddItem(new ToolbarItemModel(new PackIconCodicons() { Kind = PackIconCodiconsKind.Add }, "Inject Raw Serial",
            new DelegateCommand(InjectSerial)));
    }

    private void InjectSerial()
    {
        // Feeds a fixed raw string into the barcode service, so barcode handling can be triggered
        // from the toolbar.
        BarcodeService.InjectRaw("123-EXAMPLE AB 00000 0108");
    }

    private async void CleanupTestResults()
    {
        ResultsBackupSettings backupSettings = SettingsManager.Instance.ResultsBackupSettings!;
        // Looks up the test run database's connection data by the setting name TestRunDbContext
        // defines; the worker task below captures it.
        DockerDatabaseConnectionData connData = DatabaseConnectionsManager.Instance.GetDockerConnectionData(TestRunDbContext.ConnSettingNameStr);

        var path = DialogServiceWrapper.RaiseSaveFileDialog("Save backup", "sql", "backup", false);
        if (string.IsNullOrEmpty(path))
        {
            // Cancelled: without a backup file nothing is deleted.
            return;
        }

        // Opens a cancelable progress dialog whose negative button shows the localized Cancel
        // text; it stays open until CloseAsync at the end.
        _backupController = await DialogCoordinator.ShowProgressAsync(this, "Cleanup", string.Empty, true,
            new MetroDialogSettings() { NegativeButtonText = Resource.Cancel });
        _backupController.SetIndeterminate();
        _backupController.SetMessage("Backing up...");

        var sw = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            // Runs the backup and delete on the thread pool so the UI thread stays free to render
            // the progress dialog; the backup is written to the chosen path.
            await Task.Run(() => { TestRunSqlUtilities.BackupAndDeletePreviousTestRuns(connData, path); });
        }
        catch (Exception ex)
        {
            // A failed backup or delete is logged, and the dialog still closes below.
            Log.Error(ex, "Cleanup of the previous test runs failed");
        }
        sw.Stop();

        // The stopwatch stops after the catch, so the time is logged whether the cleanup succeeded
        // or failed.
        Log.Information("Cleanup took {Time}ms", sw.ElapsedMilliseconds);

        await _backupController.CloseAsync();
    }

    protected override void AddCustomSettingItems(SettingsService settingsService)
    {
        base.AddCustomSettingItems(settingsService);
    }
    #endregion
}
