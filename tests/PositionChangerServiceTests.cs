/*
 * Checks how PositionChangerService waits for a move: a signal the simulated machine sends that is
 * not completion runs into a TimeoutException, completion reported through the unknown-signal
 * event still ends the wait, and bad timeouts or use after disposal are refused.
 */
using IDEA.Hardware.Services;
using iDEA.TestExecutive.Example.Services;

namespace iDEA.TestExecutive.Example.UnitTests;

public class PositionChangerServiceTests
{
    [Fact]
    public void A_signal_other_than_completion_is_ignored_until_the_timeout()
    {
        using var service = new PositionChangerService(new SimulatedStateMachine(0x12));
        Assert.Throws<TimeoutException>(() => service.RequestUUTMove(300));
    }

    [Fact]
    public void Completion_through_the_unknown_signal_event_ends_the_wait()
    {
        using var service = new PositionChangerService(new SimulatedStateMachine(0x11, repliesAsUnknownSignal: true));
        // No assertion follows, because returning without an exception within the 5000 ms timeout
        // is what passes the test.
        service.RequestUUTMove(5000);
    }

    [Fact]
    public void A_non_positive_timeout_and_a_request_after_disposal_are_refused()
    {
        var service = new PositionChangerService(new SimulatedStateMachine(0x11));
        Assert.Throws<ArgumentOutOfRangeException>(() => service.RequestUUTMove(0));
        service.Dispose();
        Assert.Throws<ObjectDisposedException>(() => service.RequestUUTMove(1000));
    }
}
