/*
 * Drives the example's steps and toolbar commands through a Tester, whose constructor can take the
 * state machine, and compares each run with an expected Passed or Failed result. Because
 * StepExecutionResult is a record, Assert.Equal compares both the pass flag and the message. Most
 * tests make a fresh Tester so that output bits and view-model fields do not carry over. The
 * save-dialog test sets the static DialogServiceWrapper.Answer and resets it in finally, because
 * every view model shares that answer.
 */
using System.Reflection;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Services;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.App.Utilities;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.Tests;
using iDEA.TestExecutive.Example.Services;
using iDEA.TestExecutive.Example.Tests;
using iDEA.TestExecutive.Example.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using static iDEA.TestExecutive.Example.UnitTests.Tester;

namespace iDEA.TestExecutive.Example.UnitTests;

public class JobTests
{
    [Fact]
    public void SetUp_leaves_one_explicit_manager_with_its_services_and_steps()
    {
        var tester = new Tester();
        var services = tester.Manager.ServiceManager;
        // Assert.Same compares references: the manager must hold the very AcceptRejectService the
        // view model was initialized with, and the process-wide LockService.Instance.
        Assert.Same(tester.ViewModel.InitData.AcceptRejectService, services.GetRegisteredService<AcceptRejectService>());
        Assert.Same(LockService.Instance, services.GetRegisteredService<LockService>());
        Assert.Same(tester.PositionChanger, services.GetRegisteredService<PositionChangerService>());
        Assert.Subset(tester.Manager.StepNames.ToHashSet(),
            new HashSet<string> { "CreateProgrammingKey", "CreateExtendedKey", "ExampleVirtualNestUnit", MoveAndWaitReady });
    }

    [Fact]
    public void NewMethod_passes() => Assert.Equal(Passed("it worked"), new Tester().Run("NewMethod"));

    [Fact]
    public void SharedMutex_passes_with_the_lock_service_and_fails_without_it()
    {
        Assert.Equal(Passed("Done!"), new Tester().Run("SharedMutex"));

        var manager = new TestManager(0);
        manager.RegisterTestMethods(new ExampleTestMethods());
        // A bare TestManager holds no services, so this run lacks the lock service that the
        // Tester's manager has and must fail with that message.
        Assert.Equal(Failed("Unable to get lock service"), manager.RunStep("SharedMutex", new Dictionary<string, string>()));
    }

    [Fact]
    public void MoveFixture_passes_when_the_state_machine_answers_and_fails_when_it_refuses()
    {
        Assert.Equal(Passed("moved"), new Tester().Run("MoveFixture"));
        // With acceptsRequests false, SendCustomSignal returns false and no reply is raised, so
        // the refusal message is expected.
        Assert.Equal(Failed("The state machine did not accept the request to move the UUT to position 2."),
            new Tester(new SimulatedStateMachine(0x11, acceptsRequests: false)).Run("MoveFixture"));
    }

    [Fact]
    public void ExampleVirtualNestUnit_reports_its_context_only_inside_a_virtual_nest()
    {
        var tester = new Tester();
        // The message names nest 0 and virtual nest 1, the index passed here; the same step run
        // without an index fails.
        Assert.Equal(Passed("Physical nest 0, VirtualNest 1, serial SN1."), tester.Run("ExampleVirtualNestUnit", 1, default));
        Assert.Equal(Failed("This method requires a VirtualNest context."), tester.Run("ExampleVirtualNestUnit"));
    }

    [Fact]
    public void ExampleMoveAndWaitReady_passes_and_clears_the_output_but_not_inside_a_virtual_nest()
    {
        var tester = new Tester();
        Assert.Equal(Passed("Fixture movement acknowledged ready."), tester.Run(MoveAndWaitReady, Move()));
        // Reading 0 from port 0 shows that the fixture device's outputs were left cleared after
        // the step.
        Assert.Equal(0, tester.IO.GetInputPort(IODeviceType.DigitalIO, 0, 0));
        Assert.Equal(Failed("Fixture movement requires physical orchestration scope."), tester.Run(MoveAndWaitReady, 1, default, Move()));
    }

    [Fact]
    public void ExampleMoveAndWaitReady_refuses_invalid_parameters_and_ready_already_high()
    {
        var tester = new Tester();
        // A readiness mask of 0 counts as invalid.
        Assert.Equal(Failed("Choose a valid fixture device, zero-based output, positive readiness mask and timeout in milliseconds."),
            tester.Run(MoveAndWaitReady, Move(readyMask: "0")));

        // The loopback input now reads 8 (1 << 3), and 8 & 12 (binary 1100) is nonzero, so ready
        // is already high and the step refuses to start.
        tester.IO.SetOutputBit(IODeviceType.DigitalIO, 0, 0, 3, enable: true);
        Assert.Equal(Failed("Fixture ready must be low before issuing a fresh movement request."), tester.Run(MoveAndWaitReady, Move(readyMask: "12")));
    }

    /// <summary>
    /// The first row cancels after 100 ms within a 5000 ms timeout, and the second times out at 100
    /// ms before the 5000 ms cancellation. Either way the output must read 0 afterwards.
    /// </summary>
    [Theory]
    [InlineData(100, "5000", "The operation was canceled.")]
    [InlineData(5000, "100", "Fixture readiness was not acknowledged within 100 ms.")]
    public void ExampleMoveAndWaitReady_ends_on_cancellation_or_timeout_with_the_output_cleared(int cancelAfterMs, string timeoutMs, string message)
    {
        var tester = new Tester();
        using var cancellation = new CancellationTokenSource(cancelAfterMs);
        // A null virtual nest keeps the physical scope that the step requires.
        Assert.Equal(Failed(message), tester.Run(MoveAndWaitReady, null, cancellation.Token, Move("12", timeoutMs)));
        Assert.Equal(0, tester.IO.GetInputPort(IODeviceType.DigitalIO, 0, 0));
    }

    [Fact]
    public void Inject_Raw_Serial_hands_the_serial_to_the_barcode_service()
    {
        var tester = new Tester();
        string? received = null;
        tester.ViewModel.BarcodeService.RawReceived += raw => received = raw;
        tester.Toolbar("Inject Raw Serial").Execute(null);
        Assert.Equal("123-EXAMPLE AB 00000 0108", received);
    }

    [Fact]
    public void Clear_all_results_closes_the_progress_dialog_after_the_backup_or_its_failure_and_does_nothing_when_cancelled()
    {
        var path = Path.Combine(Path.GetTempPath(), "backup.sql");
        File.Delete(path);
        var tester = new Tester();
        // The controller field is private, so it is read by reflection. A null value means no
        // progress dialog was shown, and IsOpen false means one was shown and then closed.
        var controller = typeof(MainWindowViewModel).GetField("_backupController", BindingFlags.NonPublic | BindingFlags.Instance)!;

        // Execute returns void, so completion is observed by polling the controller for up to 5000
        // ms.
        Task.Run(() => tester.Toolbar("Clear all results").Execute(null));
        Assert.True(SpinWait.SpinUntil(() => controller.GetValue(tester.ViewModel) is ProgressDialogController { IsOpen: false }, 5000));
        // The file was deleted above, so this content comes from this run's backup, whose header
        // names the TestRuns database.
        Assert.Contains("TestRuns", File.ReadAllText(path));

        try
        {
            // Cancel in the save dialog: no progress dialog, so no backup and no delete.
            DialogServiceWrapper.Answer = string.Empty;
            tester = new Tester();
            // Run directly: after Cancel no progress dialog opens, so the field must stay null.
            tester.Toolbar("Clear all results").Execute(null);
            Assert.Null(controller.GetValue(tester.ViewModel));

            // A backup that fails, into a folder that does not exist, still closes the dialog.
            DialogServiceWrapper.Answer = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "backup.sql");
            tester = new Tester();
            Task.Run(() => tester.Toolbar("Clear all results").Execute(null));
            Assert.True(SpinWait.SpinUntil(() => controller.GetValue(tester.ViewModel) is ProgressDialogController { IsOpen: false }, 5000));
        }
        finally
        {
            // Answer is static, so it is reset even when an assertion throws; otherwise later
            // tests would get the cancel or the missing folder.
            DialogServiceWrapper.Answer = null;
        }
    }
}
