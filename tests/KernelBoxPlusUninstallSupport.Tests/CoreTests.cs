/*
 * xUnit tests that fix the expected Core behaviour. They cover INF parsing, lookups that ignore
 * case and return null for unknown, empty or null input, process matching with or without .exe,
 * keyword matching, and the rule that a binary is deletable only if it has a known or related name
 * and sits under the Windows directory.
 */
using UninstallSupport.Core;
using Xunit;

namespace UninstallSupport.Tests;

public class CoreTests
{
    [Fact]
    public void InfInfo_Parse_ReadsServicesHardwareIdsAndProvider()
    {
        const string text = """
            [Version]
            Provider = %ORACLE% ; nhà cung cấp
            [Manufacturer]
            %ORACLE% = VBoxNetAdp, NTamd64, NTamd64.10.0
            [VBoxNetAdp.NTamd64]
            %VBoxNetAdp.Desc% = VBoxNetAdp_Install, sun_VBoxNetAdp, root\VBoxNetAdp ; chú thích
            [VBoxNetAdp_Install.Services]
            AddService = VBoxNetAdp, 0x00000002, VBoxNetAdp_Service
            addservice=vboxnetadp,,VBoxNetAdp_Service
            """;
        var inf = InfInfo.Parse(text);
        Assert.Equal(["VBoxNetAdp"], inf.Services);
        // The expected hardware IDs are the fields that follow the install section name on the
        // model line.
        Assert.Equal(["sun_VBoxNetAdp", @"root\VBoxNetAdp"], inf.HardwareIds);
        Assert.Equal("%ORACLE%", inf.Provider);

        // Empty text gives empty lists and an empty Provider, not null.
        var empty = InfInfo.Parse("");
        Assert.Empty(empty.Services);
        Assert.Empty(empty.HardwareIds);
        Assert.Equal("", empty.Provider);
    }

    [Fact]
    public void Lookups_IgnoreCase_AndGiveNullWhenUnknown()
    {
        Assert.Equal(new KnownComponents.Match("RENBENEXBoxSup", KnownComponents.FamilyRenbenex724, "Support driver (RENBENEXBoxSup.sys)"),
            KnownComponents.MatchService("renbenexboxsup"));
        Assert.Equal(KnownComponents.FamilyVBox, KnownComponents.MatchNetComponent("ORACLE_VBOXNETLWF")?.Family);
        Assert.Equal("Support driver", KnownComponents.MatchHardwareId(@"ROOT\vboxsup")?.Description);
        Assert.Equal(KnownComponents.FamilyGuest, KnownComponents.MatchDriverFile("vboxguest.SYS")?.Family);
        Assert.Null(KnownComponents.MatchService("svchost"));
        Assert.Null(KnownComponents.MatchDriverFile(""));
        // A null argument must return null rather than throw.
        Assert.Null(KnownComponents.MatchHardwareId(null!));
    }

    [Fact]
    public void MatchProcess_WithOrWithoutExe()
    {
        Assert.Equal("GBozSVC", KnownComponents.MatchProcess("gbozsvc.EXE")?.Name);
        Assert.Equal("VBoxSVC", KnownComponents.MatchProcess("VBoxSVC")?.Name);
        Assert.Null(KnownComponents.MatchProcess("explorer.exe"));
    }

    [Fact]
    public void LooksRelated_MatchesKeywordsOnly()
    {
        // Null and empty values are accepted; only the third value contains a matching keyword.
        Assert.True(KnownComponents.LooksRelated(null!, "", "GpmrealBoxVM"));
        Assert.False(KnownComponents.LooksRelated(null!, "", "svchost"));
    }

    [Fact]
    public void IsDeletableBinary_OnlyKnownOrRelatedNamesUnderWindowsDir()
    {
        Assert.True(KnownComponents.IsDeletableBinary(@"C:\Windows\System32\drivers\RENBENEXBoxSup.sys", @"C:\Windows"));
        // Here the path casing differs and windowsDir ends with a backslash, and it must still
        // match. GBozNew is not an exact known name, so it passes as a related name.
        Assert.True(KnownComponents.IsDeletableBinary(@"c:\windows\System32\drivers\GBozNew.sys", @"C:\Windows\"));
        // The file sits under the Windows directory, but svchost.exe is neither known nor related.
        // The VBoxTemp folder does not count, so only the file name is judged.
        Assert.False(KnownComponents.IsDeletableBinary(@"C:\Windows\System32\VBoxTemp\svchost.exe", @"C:\Windows"));
        Assert.False(KnownComponents.IsDeletableBinary(@"D:\Windows\System32\drivers\RENBENEXBoxSup.sys", @"C:\Windows"));
        // C:\WindowsOld begins with the same text but is not inside C:\Windows, so the check
        // follows directory boundaries rather than a plain string prefix.
        Assert.False(KnownComponents.IsDeletableBinary(@"C:\WindowsOld\RENBENEXBoxSup.sys", @"C:\Windows"));
        Assert.False(KnownComponents.IsDeletableBinary("", @"C:\Windows"));
    }
}
