/*
 * Builds the example tester's main view model with a real position changer and a loopback IO
 * controller. Tests then run steps by name through its single test manager or reach its toolbar
 * commands. Step parameters are given as "Key=Value" strings and turned into the dictionary
 * RunStep takes.
 */
using System.Windows.Input;
using IDEA.Hardware.Interfaces;
using IDEA.Hardware.Services;
using IDEA.TestExecutive.App.Models;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Models.Tests;
using IDEA.TestExecutive.Tests;
using iDEA.TestExecutive.Example.Services;
using iDEA.TestExecutive.Example.Tests;
using iDEA.TestExecutive.Example.ViewModels;

namespace iDEA.TestExecutive.Example.UnitTests;

/// <summary>
/// MainWindowViewModel built as the container would build it, with the example package and the
/// fixture's IO controller added to its test manager as the framework would add them.
/// </summary>
internal sealed class Tester
{
    public const string MoveAndWaitReady = "ExampleMoveAndWaitReady";

    public Tester(IStateMachine? stateMachine = null)
    {
        // A caller's state machine is used when given; otherwise a default simulated one is built.
        PositionChanger = new PositionChangerService(stateMachine ?? new SimulatedStateMachine(0x11));
        ViewModel = new MainWindowViewModel(new TesterMainWindowInitialization(new AcceptRejectService()),
            PositionChanger, new BarcodeService());
        // Single throws unless the view model's test manager service holds exactly one manager.
        Manager = ViewModel.TestManagerService.TestManagers.Single();
        Manager.RegisterTestMethods(new ExampleTestMethods().GetTestMethodPackageDescriptor().TestMethods);
        // IO is created by its property initializer, which runs before this constructor body, so
        // it is already set here.
        Manager.AddOrReplaceService(IO);
    }

    public PositionChangerService PositionChanger { get; }
    public MainWindowViewModel ViewModel { get; }
    public TestManager Manager { get; }
    public LoopbackIOControllerService IO { get; } = new();

    public static StepExecutionResult Passed(string message) => new(true, message);

    public static StepExecutionResult Failed(string message) => new(false, message);

    /// <summary>
    /// The parameters of ExampleMoveAndWaitReady: command output 2, so its ready input reads 4.
    /// </summary>
    public static string[] Move(string readyMask = "4", string timeoutMs = "1000") =>
        ["DeviceType=DigitalIO", "DeviceIndex=0", "Address=0", "CommandOutput=2", $"ReadyMask={readyMask}", $"TimeoutMs={timeoutMs}"];

    /// <summary>
    /// Runs with no virtual nest and a token that is never cancelled.
    /// </summary>
    public StepExecutionResult Run(string step, params string[] parameters) => Run(step, null, default, parameters);

    /// <summary>
    /// Each parameter is split at its first '=' only, so values may hold '='. A parameter without
    /// '=' or a repeated key throws before the step runs, and every step is run for serial number
    /// SN1.
    /// </summary>
    public StepExecutionResult Run(string step, int? virtualNest, CancellationToken token, params string[] parameters) =>
        Manager.RunStep(step, parameters.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]), virtualNest, "SN1", token);

    /// <summary>
    /// Single throws unless exactly one toolbar item has this title.
    /// </summary>
    public ICommand Toolbar(string title) => ViewModel.ToolbarService.Items.Single(item => item.Title == title).Command;
}
