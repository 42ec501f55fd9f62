// Runs one step of the tester on this machine, doing the test executive's part and no more: it
// builds MainWindowViewModel as the container would, over the device stand-ins in stubs/, and
// prints the step's result.
// Usage: Example STEP [Name=Value ...] [--vnest K] [--serial S]
using IDEA.Hardware.Services;
using IDEA.TestExecutive.App.Models;
using IDEA.TestExecutive.App.Services;
using iDEA.TestExecutive.Example.Services;
using iDEA.TestExecutive.Example.Tests;
using iDEA.TestExecutive.Example.ViewModels;

if (args.Length == 0)
{
    Console.Error.WriteLine("Usage: Example STEP [Name=Value ...] [--vnest K] [--serial S]");
    return 2;
}

var viewModel = new MainWindowViewModel(new TesterMainWindowInitialization(new AcceptRejectService()),
    new PositionChangerService(new SimulatedStateMachine(0x11)), new BarcodeService());
var manager = viewModel.TestManagerService.TestManagers[0];
// The framework loads this package from its Packages folder, and the fixture's IO controller
// from the hardware setup.
manager.RegisterTestMethods(new ExampleTestMethods().GetTestMethodPackageDescriptor().TestMethods);
manager.AddOrReplaceService(new LoopbackIOControllerService());

int? virtualNest = null;
string? serial = null;
var parameters = new Dictionary<string, string>();
for (var i = 1; i < args.Length; i++)
{
    if (args[i] == "--vnest")
        virtualNest = int.Parse(args[++i]);
    else if (args[i] == "--serial")
        serial = args[++i];
    else
    {
        var pair = args[i].Split('=', 2);
        parameters[pair[0]] = pair[1];
    }
}

var result = manager.RunStep(args[0], parameters, virtualNest, serial);
Console.WriteLine($"{(result.Passed ? "Passed" : "Failed")}: {result.Message}");
return result.Passed ? 0 : 1;
