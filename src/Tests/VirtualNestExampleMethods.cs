/*
 * Registers two test methods. One reports nest identity and requires a VirtualNest context. The
 * other moves a fixture through an IO controller and refuses that context. The movement method
 * reads its addressing, mask and timeout from step parameters and checks that the ready inputs are
 * low. It then raises a command output, polls until every ready bit is set, and lowers the output
 * in every outcome after setting it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Interfaces;
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Models;
using IDEA.TestExecutive.Core.Models.Tests;

namespace iDEA.TestExecutive.Example.Tests;

/// <summary>
/// Demonstrates a method that runs for each selected VirtualNest instance,
/// while fixture motion stays in physical orchestration scope.
/// </summary>
public sealed class VirtualNestExampleMethods : TestMethodResourceContainer, IExplicitTestMethods
{
    public const string UnitMethodName = "ExampleVirtualNestUnit";
    public const string BoundaryMethodName = "ExampleMoveAndWaitReady";

    /// <summary>
    /// Step parameter names read by MoveAndWaitReady; all except DeviceType are parsed as
    /// invariant-culture integers.
    /// </summary>
    private const string DeviceTypeParameter = "DeviceType";
    private const string DeviceIndexParameter = "DeviceIndex";
    private const string AddressParameter = "Address";
    private const string CommandOutputParameter = "CommandOutput";
    private const string ReadyMaskParameter = "ReadyMask";
    private const string TimeoutParameter = "TimeoutMs";

    /// <summary>
    /// Sleep between input reads; a 50 ms timeout allows about three reads, at roughly 0, 20 and 40
    /// ms.
    /// </summary>
    private const int PollMilliseconds = 20;
    private const int MinimumIndex = 0;

    public IEnumerable<TestMethodRegistration> GetTestMethodRegistrations()
    {
        yield return new TestMethodRegistration(UnitMethodName, RunUnit);
        yield return new TestMethodRegistration(BoundaryMethodName, MoveAndWaitReady);
    }

    private StepExecutionResult RunUnit(StepExecutionInput input)
    {
        if (!VirtualNestIndex.HasValue)
            return StepExecutionResult.CreateFailedResult("This method requires a VirtualNest context.");

        return StepExecutionResult.CreatePassedResult(
            $"Physical nest {Nest}, VirtualNest {VirtualNestIndex}, serial {SerialCode}.");
    }

    private StepExecutionResult MoveAndWaitReady(StepExecutionInput input)
    {
        if (VirtualNestIndex.HasValue)
            return StepExecutionResult.CreateFailedResult("Fixture movement requires physical orchestration scope.");

        // The parse is case-sensitive, and Enum.Parse also accepts numeric text, which is why
        // IsDefined is checked below.
        var deviceType = Enum.Parse<IODeviceType>(input.GetStepParameterValue(DeviceTypeParameter), ignoreCase: false);
        var deviceIndex = ReadInteger(input, DeviceIndexParameter);
        var address = ReadInteger(input, AddressParameter);
        var commandOutput = ReadInteger(input, CommandOutputParameter);
        var readyMask = ReadInteger(input, ReadyMaskParameter);
        var timeoutMs = ReadInteger(input, TimeoutParameter);

        // Zero is a valid output or address, but the mask and timeout must be positive. A mask of
        // 0 would make the ready check pass at once.
        if (!Enum.IsDefined(deviceType) || deviceIndex < MinimumIndex || address < MinimumIndex
            || commandOutput < MinimumIndex || readyMask <= 0 || timeoutMs <= 0)
        {
            throw new ArgumentException("Choose a valid fixture device, zero-based output, positive readiness mask and timeout in milliseconds.");
        }

        var io = ServiceManager.GetFirstAssignableService<IIOControllerService>()
            ?? throw new InvalidOperationException("Configure an IIOControllerService for the fixture before running this method.");

        // Checked before any IO access, so a step that is already cancelled touches no hardware.
        CancellationToken.ThrowIfCancellationRequested();

        // Any ready bit already high aborts the step, for example mask 0b0110 with inputs 0b0100.
        // This throw comes before the try, so the output is never set and never cleared.
        if ((ReadFixtureInputs(io, deviceType, deviceIndex, address) & readyMask) != 0)
            throw new InvalidOperationException("Fixture ready must be low before issuing a fresh movement request.");

        // Lets the finally block tell whether clearing the output failed on top of an earlier
        // error.
        Exception? operationError = null;
        try
        {
            io.SetOutputBit(deviceType, deviceIndex, address, commandOutput, enable: true);
            WaitForReady(io, deviceType, deviceIndex, address, readyMask, timeoutMs, CancellationToken);
            return StepExecutionResult.CreatePassedResult("Fixture movement acknowledged ready.");
        }
        catch (Exception ex)
        {
            operationError = ex;
            throw;
        }
        finally
        {
            // Runs on pass, failure, timeout and cancellation, so the command output is not left
            // high.
            ClearMovementRequest(io, deviceType, deviceIndex, address, commandOutput, operationError);
        }
    }

    /// <summary>
    /// Allows only a sign and surrounding whitespace; hex or separators throw FormatException to
    /// the caller.
    /// </summary>
    private static int ReadInteger(StepExecutionInput input, string name)
    {
        return int.Parse(
            input.GetStepParameterValue(name),
            NumberStyles.Integer,
            CultureInfo.InvariantCulture);
    }

    private static int ReadFixtureInputs(
        IIOControllerService io,
        IODeviceType deviceType,
        int deviceIndex,
        int address)
    {
        var inputs = io.GetInputPort(deviceType, deviceIndex, address);
        // A negative return is treated as a read failure, not as port data.
        if (inputs < 0)
            throw new InvalidOperationException($"Fixture input read failed for {deviceType}, device {deviceIndex}, address {address} (returned {inputs}).");

        return inputs;
    }

    private static void WaitForReady(
        IIOControllerService io,
        IODeviceType deviceType,
        int deviceIndex,
        int address,
        int readyMask,
        int timeoutMs,
        CancellationToken token)
    {
        var elapsed = Stopwatch.StartNew();

        while (elapsed.ElapsedMilliseconds < timeoutMs)
        {
            token.ThrowIfCancellationRequested();

            // Every mask bit must be set: with mask 0b0011, inputs 0b0001 keep waiting and 0b0111
            // return.
            if ((ReadFixtureInputs(io, deviceType, deviceIndex, address) & readyMask) == readyMask)
                return;

            // Waiting on the token's handle cuts the sleep short on cancellation, and the next
            // check then throws.
            token.WaitHandle.WaitOne(PollMilliseconds);
        }

        // Cancellation during the last sleep is reported as cancellation, not as a timeout.
        token.ThrowIfCancellationRequested();
        throw new TimeoutException($"Fixture readiness was not acknowledged within {timeoutMs} ms.");
    }

    private static void ClearMovementRequest(
        IIOControllerService io,
        IODeviceType deviceType,
        int deviceIndex,
        int address,
        int commandOutput,
        Exception? operationError)
    {
        try
        {
            io.SetOutputBit(deviceType, deviceIndex, address, commandOutput, enable: false);
        }
        catch (Exception clearError)
        {
            if (operationError is null)
                throw;

            // Keeps both errors, with the operation error first; this replaces the rethrow from
            // the catch block.
            throw new AggregateException(operationError, clearError);
        }
    }
}
