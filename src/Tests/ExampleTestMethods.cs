/*
 * Provides three example test steps that the test executive can run by name.
 * GetTestMethodRegistrations pairs each name with a delegate bound to this instance. Each step
 * takes a StepExecutionInput and returns a passed or failed StepExecutionResult, and none of them
 * reads its input. SharedMutex and MoveFixture fetch their services from ServiceManager when they
 * run.
 */
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Models.Tests;
using iDEA.TestExecutive.Example.Services;
using IDEA.TestExecutive.Core.Models;
using IDEA.TestExecutive.Core.Services;
using Prism.Ioc;
using Serilog;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Threading;

namespace iDEA.TestExecutive.Example.Tests
{
    public class ExampleTestMethods : TestMethodPackageBase, IExplicitTestMethods
    {
        public static class MethodNames
        {
            public const string NewMethod = nameof(NewMethod);
            /// <summary>
            /// The value is "SharedMutex", which matches the name registered below rather than the
            /// constant's own name.
            /// </summary>
            public const string SharedMutexExample = nameof(SharedMutex);
            public const string MoveFixture = nameof(MoveFixture);
        }

        /// <summary>
        /// The names yielded here should match the MethodNames constants.
        /// </summary>
        public virtual IEnumerable<TestMethodRegistration> GetTestMethodRegistrations()
        {
            yield return new TestMethodRegistration(nameof(NewMethod), NewMethod);
            yield return new TestMethodRegistration(nameof(SharedMutex), SharedMutex);
            yield return new TestMethodRegistration(nameof(MoveFixture), MoveFixture);
        }

        public override ITestPackageDescriptor GetTestMethodPackageDescriptor()
        {
            return new TestPackageDescriptor(typeof(ExampleTestMethods), this);
        }
        public virtual StepExecutionResult NewMethod(StepExecutionInput parameterList)
        {
            Thread.Sleep(1000);
            return StepExecutionResult.CreatePassedResult("it worked");
        }

        public StepExecutionResult SharedMutex(StepExecutionInput parameterList)
        {
            LockService? lockService = ServiceManager.GetRegisteredService<LockService>();

            if (lockService is null)
            {
                return StepExecutionResult.CreateFailedResult("Unable to get lock service");
            }

            Random random = new Random();
            // Random.Next excludes its upper bound, so each caller first waits 100–199 ms to
            // stagger concurrent steps, then later holds the lock for 250–499 ms.
            Thread.Sleep(random.Next(100, 200));
            int delay = random.Next(250, 500);
            Log.Verbose("simulating hardware access with delay: {Delay}ms", delay);

            // Every step that uses the registered LockService contends on the same object, so the
            // simulated hardware accesses run one at a time.
            lock (lockService.LockObject)
            {
                Thread.Sleep(delay);
            }

            return StepExecutionResult.CreatePassedResult("Done!");
        }

        public StepExecutionResult MoveFixture(StepExecutionInput parameterList)
        {
            try
            {
                PositionChangerService positionChanger = ServiceManager.GetRegisteredService<PositionChangerService>();
                positionChanger.RequestUUTMove(20000);

                return StepExecutionResult.CreatePassedResult("moved");
            }
            catch (Exception ex)
            {
                // An exception from the lookup or the move is logged and returned as a failed
                // result instead of being propagated.
                Log.Error(ex, "Cannot move fixture");
                return StepExecutionResult.CreateFailedResult(ex);
            }
        }
    }
}
