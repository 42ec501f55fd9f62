/*
 * Turns a one-way signal into a blocking call. RequestUUTMove sends the move request and then
 * waits on a single-permit semaphore. The signal handler releases that semaphore only when the
 * completion code arrives while the volatile pending flag is set. Dispose detaches both handlers
 * before disposing the semaphore.
 */
using System;
using System.Threading;
using IDEA.Hardware.Interfaces;
using iDEA.TestExecutive.Example.Extensions;
using Serilog;

namespace iDEA.TestExecutive.Example.Services;

/// <summary>
/// Requests a single UUT movement and waits for the state machine's explicit
/// completion signal. The nest argument is intentionally not used as a state.
/// </summary>
public sealed class PositionChangerService : IDisposable
{
    private readonly IStateMachine stateMachine;
    private readonly SemaphoreSlim completion;
    private volatile bool pending;
    private bool disposed;

    public PositionChangerService(IStateMachine sm)
    {
        ArgumentNullException.ThrowIfNull(sm);

        stateMachine = sm;
        completion = new SemaphoreSlim(0, 1);

        sm.EventCustomSignal += OnCustomSignal;
        // Unknown signals go through the same handler, so a completion code delivered that way
        // still counts.
        sm.EventUnknownSignal += OnCustomSignal;
    }

    public void RequestUUTMove(int timeoutMilliseconds)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(timeoutMilliseconds);

        ObjectDisposedException.ThrowIf(disposed, this);
        // Drains a stale permit so this wait cannot succeed before the new request is answered.
        _ = completion.Wait(0);
        // Set before sending so a completion that arrives right after the send is not ignored.
        pending = true;

        try
        {
            stateMachine.RequestMoveUUT();
            if (!completion.Wait(timeoutMilliseconds))
                throw new TimeoutException(
                    $"Moving the UUT to position 2 timed out after {timeoutMilliseconds} ms.");
        }
        finally
        {
            pending = false;
            // Removes a permit released after a timeout but before pending was cleared, so the
            // next call starts empty.
            _ = completion.Wait(0);
        }
    }

    public void Dispose()
    {
        if (disposed)
            return;

        disposed = true;
        stateMachine.EventCustomSignal -= OnCustomSignal;
        stateMachine.EventUnknownSignal -= OnCustomSignal;
        completion.Dispose();
    }

    private void OnCustomSignal(IStateMachine sender, int nest, uint signal)
    {
        if (!pending)
            return;

        if (signal != StateMachineExtensions.MoveUUTCompleted)
            return;

        pending = false;
        _ = completion.Release();
        Log.Verbose("Received sm-sub signal 0x{Signal:x2}", signal);
    }
}
