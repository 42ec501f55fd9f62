using System.Collections.Generic;
using IDEA.TestExecutive.Core.Interfaces;
using IDEA.TestExecutive.Core.Models.Tests;

namespace iDEA.TestExecutive.Example.Tests;

/// <summary>
/// Creates the diagnostic security keys from the seed that the UUT gives; an error of the key
/// tool fails the step.
/// </summary>
public class Selrozo220DTestMethods : IExplicitTestMethods
{
    private const string SeedParameter = "Seed";

    public IEnumerable<TestMethodRegistration> GetTestMethodRegistrations()
    {
        yield return new TestMethodRegistration(nameof(CreateProgrammingKey), CreateProgrammingKey);
        yield return new TestMethodRegistration(nameof(CreateExtendedKey), CreateExtendedKey);
    }

    private StepExecutionResult CreateProgrammingKey(StepExecutionInput input)
    {
        return StepExecutionResult.CreatePassedResult(
            DiagnosticSecurity.CreateProgrammingKey(input.GetStepParameterValue(SeedParameter)));
    }

    private StepExecutionResult CreateExtendedKey(StepExecutionInput input)
    {
        return StepExecutionResult.CreatePassedResult(
            DiagnosticSecurity.CreateExtendedKey(input.GetStepParameterValue(SeedParameter)));
    }
}
