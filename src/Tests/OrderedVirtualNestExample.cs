using IDEA.TestExecutive.Core.Services;

namespace iDEA.TestExecutive.Example.Tests;

/// <summary>
/// Adds the virtual-nest example steps to every test manager.
/// </summary>
public static class OrderedVirtualNestExample
{
    public static void Configure(TestManagerService testManagerService)
    {
        foreach (var manager in testManagerService.TestManagers)
            manager.RegisterTestMethods(new VirtualNestExampleMethods());
    }
}
