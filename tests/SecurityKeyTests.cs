/*
 * Runs the key steps through Tester against a key tool named in settings.json. Each test rewrites
 * that file before the steps that read it.
 */
using static iDEA.TestExecutive.Example.UnitTests.Tester;

namespace iDEA.TestExecutive.Example.UnitTests;

/// <summary>
/// These tests write the settings.json that the settings stand-in reads, so they share one class
/// and never run at the same time.
/// </summary>
public class SecurityKeyTests
{
    /// <summary>
    /// Climbs four directories from the test output folder to the stub key tool kept beside the
    /// test project.
    /// </summary>
    private static readonly string Tool =
        Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/VSIM_security_key_gen_tool.exe"));

    /// <summary>
    /// Replaces settings.json in the output folder with only testerSettings.securityKeyGenFile set,
    /// so the next step run uses the given tool path.
    /// </summary>
    private static void UseTool(string path) =>
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"),
            $"{{\"testerSettings\":{{\"securityKeyGenFile\":\"{path}\"}}}}");

    [Fact]
    public void Both_keys_come_from_the_key_tool_and_a_missing_tool_fails_the_step()
    {
        var tester = new Tester();
        UseTool(Tool);
        // Both keys are derived by the stub tool from the same seed, yet differ per step.
        Assert.Equal(Passed("CE5327E1"), tester.Run("CreateProgrammingKey", "Seed=1A2B3C4D"));
        Assert.Equal(Passed("F4863CE5"), tester.Run("CreateExtendedKey", "Seed=1A2B3C4D"));

        // The same Tester is reused, which shows the tool path is read from settings on each run.
        UseTool("/nowhere/tool.exe");
        Assert.Equal(Failed("File '/nowhere/tool.exe' does not exists"), tester.Run("CreateProgrammingKey", "Seed=1A2B3C4D"));
    }

    [Fact]
    public void A_tool_without_a_lower_case_exe_or_without_output_fails_the_step()
    {
        var tester = new Tester();
        // The file exists and only its extension's case is wrong, so the failure comes from the
        // extension check and not from a missing file.
        var upperCase = Path.Combine(Path.GetTempPath(), "tool.EXE");
        File.WriteAllText(upperCase, string.Empty);
        UseTool(upperCase);
        Assert.Equal(Failed($"Extension of the given file '{upperCase}' is not valid"), tester.Run("CreateProgrammingKey", "Seed=1A"));

        UseTool(Tool);
        // Here the tool is valid, so the failure comes from the step's reading of the tool's
        // output.
        Assert.Equal(Failed("Could not retrieve data from Seed-Key process."), tester.Run("CreateExtendedKey", "Seed=zz"));
    }
}
