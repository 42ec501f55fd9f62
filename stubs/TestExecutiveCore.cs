// Stand-in for the test-executive framework's core (IDEA.TestExecutive.Core.*): test managers
// that hold services and run registered steps by name with their parameters and nest context.
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Models;
using IDEA.TestExecutive.Core.Models.Tests;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.Tests;

namespace IDEA.TestExecutive.Core.Enums
{
    public enum TestManagerMode
    {
        Explicit
    }
}

namespace IDEA.TestExecutive.Core.Interfaces
{
    public interface ITestMethods
    {
        IEnumerable<TestMethodRegistration> GetTestMethodRegistrations();
    }

    public interface IExplicitTestMethods : ITestMethods
    {
    }

    public interface ITestPackageDescriptor
    {
        ITestMethods TestMethods { get; }
    }
}

namespace IDEA.TestExecutive.Core.Models.Tests
{
    public record TestMethodRegistration(string Name, Func<StepExecutionInput, StepExecutionResult> Method);

    public class StepExecutionInput(IReadOnlyDictionary<string, string> parameters)
    {
        public string GetStepParameterValue(string name) => parameters[name];
    }

    public record StepExecutionResult(bool Passed, string Message)
    {
        public static StepExecutionResult CreatePassedResult(string message) => new(true, message);

        public static StepExecutionResult CreateFailedResult(string message) => new(false, message);

        public static StepExecutionResult CreateFailedResult(Exception exception) => new(false, exception.Message);
    }
}

namespace IDEA.TestExecutive.Core.Models
{
    /// <summary>
    /// The services and the nest context of the step being run, set by the test manager.
    /// </summary>
    public abstract class TestMethodResourceContainer
    {
        public ServiceManager ServiceManager { get; internal set; } = new();
        public int Nest { get; internal set; }
        public int? VirtualNestIndex { get; internal set; }
        public string? SerialCode { get; internal set; }
        public CancellationToken CancellationToken { get; internal set; }
    }

    public abstract class TestMethodPackageBase : TestMethodResourceContainer
    {
        public abstract ITestPackageDescriptor GetTestMethodPackageDescriptor();
    }

    public record TestPackageDescriptor(Type PackageType, ITestMethods TestMethods) : ITestPackageDescriptor;
}

namespace IDEA.TestExecutive.Core.Services
{
    public class ServiceManager
    {
        private readonly Dictionary<Type, object> services = [];

        public void AddOrReplace(object service) => services[service.GetType()] = service;

        public T? GetRegisteredService<T>() where T : class => services.GetValueOrDefault(typeof(T)) as T;

        public T? GetFirstAssignableService<T>() where T : class => services.Values.OfType<T>().FirstOrDefault();
    }

    public class LockService
    {
        public static LockService Instance { get; } = new();

        public object LockObject { get; } = new();
    }

    public class TestManagerService
    {
        public List<TestManager> TestManagers { get; } = [];

        public void CreateExplicitTestManagers(int count)
        {
            for (var nest = 0; nest < count; nest++)
                TestManagers.Add(new TestManager(nest));
        }
    }
}

namespace IDEA.TestExecutive.Tests
{
    public class TestManager(int nest)
    {
        private readonly Dictionary<string, (ITestMethods Owner, TestMethodRegistration Registration)> steps = [];

        public int Nest { get; } = nest;
        public ServiceManager ServiceManager { get; } = new();
        public IEnumerable<string> StepNames => steps.Keys;

        public void AddOrReplaceService(object service) => ServiceManager.AddOrReplace(service);

        public void RegisterTestMethods(ITestMethods testMethods)
        {
            if (testMethods is TestMethodResourceContainer container)
                container.ServiceManager = ServiceManager;
            foreach (var registration in testMethods.GetTestMethodRegistrations())
                steps[registration.Name] = (testMethods, registration);
        }

        /// <summary>
        /// Runs the step registered under the name; a thrown exception fails the step.
        /// </summary>
        public StepExecutionResult RunStep(string name, IReadOnlyDictionary<string, string> parameters,
            int? virtualNestIndex = null, string? serialCode = null, CancellationToken cancellationToken = default)
        {
            try
            {
                var (owner, registration) = steps[name];
                if (owner is TestMethodResourceContainer container)
                {
                    container.Nest = Nest;
                    container.VirtualNestIndex = virtualNestIndex;
                    container.SerialCode = serialCode;
                    container.CancellationToken = cancellationToken;
                }
                return registration.Method(new StepExecutionInput(parameters));
            }
            catch (Exception ex)
            {
                return StepExecutionResult.CreateFailedResult(ex);
            }
        }
    }
}
