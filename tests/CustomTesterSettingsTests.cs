/*
 * Deserializes CustomTesterSettings from JSON strings with Newtonsoft.Json and checks that omitted
 * fields take their defaults and that settings differing in either field are unequal.
 */
using iDEA.TestExecutive.Example.Tests;
using Newtonsoft.Json;

namespace iDEA.TestExecutive.Example.UnitTests;

public class CustomTesterSettingsTests
{
    private static CustomTesterSettings Read(string json) => JsonConvert.DeserializeObject<CustomTesterSettings>(json)!;

    [Fact]
    public void Fields_left_out_take_their_defaults()
    {
        var settings = Read("{}");
        Assert.True(settings.MarkUUT);
        Assert.Equal(@"C:\iDEA\VSIM\VSIM_security_key_gen_tool.exe", settings.SecurityKeyGenFile);
    }

    [Fact]
    public void Settings_are_equal_only_when_both_fields_are()
    {
        var settings = Read("{\"securityKeyGenFile\":\"x.exe\"}");
        Assert.Equal(settings, Read("{\"securityKeyGenFile\":\"x.exe\"}"));
        // Read("{}") keeps the default key-tool path, so it differs from x.exe; the next one
        // differs only in markUUT, false against the default true.
        Assert.NotEqual(settings, Read("{}"));
        Assert.NotEqual(settings, Read("{\"securityKeyGenFile\":\"x.exe\",\"markUUT\":false}"));
        Assert.False(settings.Equals(null));
    }
}
