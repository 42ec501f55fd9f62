/*
 * Sends a move request to an IStateMachine as an extension method and pairs it with the code that
 * signals completion.
 */
using System;
using IDEA.Hardware.Interfaces;

namespace iDEA.TestExecutive.Example.Extensions;

internal static class StateMachineExtensions
{
    internal const uint MoveUUTRequest = 0x80;
    internal const uint MoveUUTCompleted = 0x11;

    internal static void RequestMoveUUT(this IStateMachine sm)
    {
        // A rejected signal throws InvalidOperationException, so callers never wait for a move
        // that was never requested.
        if (!sm.SendCustomSignal(MoveUUTRequest))
            throw new InvalidOperationException(
                "The state machine did not accept the request to move the UUT to position 2.");
    }
}
