// Stand-in for the framework's hardware layer (IDEA.Hardware.*, IDEA.CommonModels), plain: the
// device registration does nothing. Beside it, plain stand-ins for the fixture's devices, which
// the example and tests create as the framework's hardware setup would: a state machine that
// answers each request and an IO controller whose inputs read back its outputs.
using System.Collections.Concurrent;
using IDEA.CommonModels;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Interfaces;

namespace IDEA.CommonModels
{
    public enum HardwareDeviceType
    {
        ChromaSenseHub
    }
}

namespace IDEA.CommonModels.Enums
{
    public enum IODeviceType
    {
        DigitalIO
    }
}

namespace IDEA.Hardware.Interfaces
{
    public interface IStateMachine
    {
        event Action<IStateMachine, int, uint>? EventCustomSignal;
        event Action<IStateMachine, int, uint>? EventUnknownSignal;

        bool SendCustomSignal(uint signal);
    }

    public interface IIOControllerService
    {
        int GetInputPort(IODeviceType type, int index, int address);

        void SetOutputBit(IODeviceType type, int index, int address, int bit, bool enable);
    }
}

namespace IDEA.Hardware.Services.Factories
{
    public static class HardwareServiceFactory
    {
        public static void Register<TService>(HardwareDeviceType deviceType)
        {
        }
    }
}

namespace IDEA.Hardware.Services
{
    public class ChromaSenseService
    {
    }

    /// <summary>
    /// A state machine stand-in: answers each request it accepts with the reply signal, raised
    /// from another thread after a short delay, as a custom or as an unknown signal.
    /// </summary>
    public class SimulatedStateMachine(uint replySignal, bool acceptsRequests = true, bool repliesAsUnknownSignal = false)
        : IStateMachine
    {
        public event Action<IStateMachine, int, uint>? EventCustomSignal;
        public event Action<IStateMachine, int, uint>? EventUnknownSignal;

        public bool SendCustomSignal(uint signal)
        {
            if (!acceptsRequests)
                return false;
            Task.Delay(50).ContinueWith(_ =>
                (repliesAsUnknownSignal ? EventUnknownSignal : EventCustomSignal)?.Invoke(this, 0, replySignal));
            return true;
        }
    }

    /// <summary>
    /// An IO controller stand-in: the input port of each device and address reads back the bits
    /// set on its outputs.
    /// </summary>
    public class LoopbackIOControllerService : IIOControllerService
    {
        private readonly ConcurrentDictionary<(IODeviceType, int, int), int> outputs = new();

        public int GetInputPort(IODeviceType type, int index, int address) =>
            outputs.GetValueOrDefault((type, index, address));

        public void SetOutputBit(IODeviceType type, int index, int address, int bit, bool enable) =>
            outputs.AddOrUpdate((type, index, address), enable ? 1 << bit : 0,
                (_, port) => enable ? port | 1 << bit : port & ~(1 << bit));
    }
}
