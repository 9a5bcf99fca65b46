/*
 * Classifies names found on the machine (services, network components, hardware ids, driver files
 * and processes) against fixed static tables, where each row carries a family label and a
 * description. The Match* methods all delegate to Lookup, which does an exact, case-insensitive
 * comparison and returns a new Match copied from the row, or null. LooksRelated and
 * IsDeletableBinary also accept names missing from the tables through a keyword regex.
 * IsDeletableBinary additionally requires the path to lie under the given Windows directory and
 * gets the file name from ImagePathResolver.SafeFileName.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace UninstallSupport.Core;

/// <summary>
/// "Từ điển" các thành phần biết được: theo RENBENEXBox gốc (VirtualBox rebrand RENBENEXBoxPlus 7.2.20) và
/// RENBENEXBox 7.2.4 (Guest Additions). Dùng để phân biệt file/dịch vụ nằm ngoài tòa
/// nhà khi UninstallRegisteredItems chỉ báo MANUAL_CLEANUP_REQUIRED.
/// </summary>
internal static class KnownComponents
{
    /// <summary>
    /// Each table row holds one of these labels as its Family, and Lookup copies it unchanged into
    /// Match.Family, so callers can compare a result's family against these constants.
    /// </summary>
    public const string FamilyVBox = "VirtualBox gốc / RENBENEXBoxPlus 7.2.20";
    public const string FamilyRenbenex724 = "RENBENEXBox 7.2.4";
    public const string FamilyGuest = "Guest Additions";
    public const string FamilyHeuristic = "Nghi vấn (theo tên)";

    /// <summary>
    /// This is the private table row. Match has the same shape but is public, so results never
    /// expose the rows themselves. A result's Name is the table's spelling, not the caller's:
    /// looking up "vboxsup" gives Name "VBoxSup".
    /// </summary>
    private sealed record KnownName(string Name, string Family, string Description);
    public sealed record Match(string Name, string Family, string Description);

    // Tên dịch vụ.
    private static readonly KnownName[] Services =
    [
        new("VBoxSup", FamilyVBox, "Support driver (vboxsup.sys)"),
        new("VBoxDrv", FamilyVBox, "Support driver đời cũ"),
        new("VBoxDrvStub", FamilyVBox, "Support driver stub đời cũ"),
        new("VBoxSupSvc", FamilyVBox, "Support service"),
        new("VirtualBoxGrantSvc", FamilyVBox, "Grant service"),
        new("VBoxNetLwf", FamilyVBox, "NDIS6 bridged networking (LWF)"),
        new("VBoxNetFlt", FamilyVBox, "NDIS5 bridged networking đời cũ"),
        new("VBoxNetAdp", FamilyVBox, "Host-only adapter"),
        new("VBoxNetAdp6", FamilyVBox, "Host-only adapter NDIS6"),
        new("VBoxUSBMon", FamilyVBox, "USB monitor"),
        new("VBoxUSB", FamilyVBox, "USB device filter"),
        new("VBoxSDS", FamilyVBox, "VirtualBox system service"),
        new("VBoxAswDrv", FamilyVBox, "Driver đời cũ"),
        new("RENBENEXBoxSup", FamilyRenbenex724, "Support driver (RENBENEXBoxSup.sys)"),
        new("GBozDrv", FamilyRenbenex724, "Support driver đời cũ"),
        new("RENBENEXBoxSupSvc", FamilyRenbenex724, "Support service"),
        new("GpmrealBoxGrantSvc", FamilyRenbenex724, "Grant service"),
        new("RENBENEXBoxNetLwf", FamilyRenbenex724, "NDIS6 bridged networking (LWF)"),
        new("GBozNetFlt", FamilyRenbenex724, "Bridged networking đời cũ"),
        new("GBozNetAdp", FamilyRenbenex724, "Host-only adapter (RENBENEXBoxNetAdp6.sys)"),
        new("RENBENEXBoxUSBMon", FamilyRenbenex724, "USB monitor"),
        new("RENBENEXBoxUSB", FamilyRenbenex724, "USB device filter"),
        new("GBozSDS", FamilyRenbenex724, "GpmrealBox system service"),
        new("VBoxGuest", FamilyGuest, "Guest driver"),
        new("VBoxMouse", FamilyGuest, "Guest mouse"),
        new("VBoxSF", FamilyGuest, "Shared folders"),
        new("VBoxVideo", FamilyGuest, "Video XPDM"),
        new("VBoxWddm", FamilyGuest, "Video WDDM"),
        new("VBoxService", FamilyGuest, "Guest service"),
        new("RENBENEXBoxGuest", FamilyGuest, "Guest driver"),
        new("RENBENEXBoxMouse", FamilyGuest, "Guest mouse"),
        new("RENBENEXBoxSF", FamilyGuest, "Shared folders"),
        new("RENBENEXBoxVideo", FamilyGuest, "Video XPDM"),
        new("RENBENEXBoxWddm", FamilyGuest, "Video WDDM"),
        new("RENBENEXBoxService", FamilyGuest, "Guest service"),
    ];

    // Thành phần mạng (ncpa/ncc).
    private static readonly KnownName[] NetComponents =
    [
        new("oracle_VBoxNetLwf", FamilyVBox, "Bridged networking filter"),
        new("sun_VBoxNetFlt", FamilyVBox, "Bridged networking (NDIS5)"),
        new("sun_VBoxNetFltmp", FamilyVBox, "Bridged networking miniport (NDIS5)"),
        new("freesc_RENBENEXBoxNetLwf", FamilyRenbenex724, "Bridged networking filter"),
    ];

    // Hardware ID (qua pnputil/devnode).
    private static readonly KnownName[] HardwareIds =
    [
        new("sun_VBoxNetAdp", FamilyVBox, "Host-only adapter"),
        new(@"root\VBoxVMM", FamilyVBox, "VMM driver"),
        new(@"root\VBoxExtPackPuel", FamilyVBox, "Extension pack driver"),
        new(@"root\VBoxSup", FamilyVBox, "Support driver"),
        new("sun_GBozNetAdp", FamilyRenbenex724, "Host-only adapter"),
        new(@"root\RENBENEXBoxSup", FamilyRenbenex724, "Support driver"),
        new(@"USB\VID_80EE&PID_CAFE", FamilyVBox, "USB device đã bị VBoxUSB/RENBENEXBoxUSB bắt"),
    ];

    // Tiến trình.
    private static readonly KnownName[] Processes =
    [
        new("VirtualBox", FamilyVBox, ""), new("VirtualBoxVM", FamilyVBox, ""),
        new("VBoxSVC", FamilyVBox, ""), new("VBoxSDS", FamilyVBox, ""),
        new("VBoxHeadless", FamilyVBox, ""), new("VBoxManage", FamilyVBox, ""),
        new("VBoxNetDHCP", FamilyVBox, ""), new("VBoxNetNAT", FamilyVBox, ""),
        new("VBoxSDL", FamilyVBox, ""), new("VBoxBalloonCtrl", FamilyVBox, ""),
        new("VBoxAutostartSvc", FamilyVBox, ""), new("VBoxWebSrv", FamilyVBox, ""),
        new("VBoxExtPackHelperApp", FamilyVBox, ""),
        new("GpmrealBox", FamilyRenbenex724, ""), new("GpmrealBoxVM", FamilyRenbenex724, ""),
        new("GBozSVC", FamilyRenbenex724, ""), new("GBozSDS", FamilyRenbenex724, ""),
        new("GBozHeadless", FamilyRenbenex724, ""), new("GBozManage", FamilyRenbenex724, ""),
        new("GBozNetDHCP", FamilyRenbenex724, ""), new("GBozNetNAT", FamilyRenbenex724, ""),
        new("GBozSDL", FamilyRenbenex724, ""), new("GBozBalloonCtrl", FamilyRenbenex724, ""),
        new("GBozAutostartSvc", FamilyRenbenex724, ""), new("GBozWebSrv", FamilyRenbenex724, ""),
        new("GBozExtPackHelperApp", FamilyRenbenex724, ""),
    ];

    // Tên file driver .sys
    private static readonly KnownName[] DriverFiles =
    [
        new("VBoxSup.sys", FamilyVBox, ""), new("VBoxDrv.sys", FamilyVBox, ""),
        new("VBoxNetLwf.sys", FamilyVBox, ""), new("VBoxNetFlt.sys", FamilyVBox, ""),
        new("VBoxNetFltNobj.dll", FamilyVBox, ""),
        new("VBoxNetAdp.sys", FamilyVBox, ""), new("VBoxNetAdp6.sys", FamilyVBox, ""),
        new("VBoxUSBMon.sys", FamilyVBox, ""), new("VBoxUSB.sys", FamilyVBox, ""),
        new("RENBENEXBoxSup.sys", FamilyRenbenex724, ""),
        new("RENBENEXBoxNetLwf.sys", FamilyRenbenex724, ""), new("RENBENEXBoxNetAdp6.sys", FamilyRenbenex724, ""),
        new("RENBENEXBoxUSBMon.sys", FamilyRenbenex724, ""), new("RENBENEXBoxUSB.sys", FamilyRenbenex724, ""),
        new("VBoxGuest.sys", FamilyGuest, ""), new("VBoxMouse.sys", FamilyGuest, ""),
        new("VBoxSF.sys", FamilyGuest, ""), new("VBoxWddm.sys", FamilyGuest, ""),
        new("VBoxVideo.sys", FamilyGuest, ""),
        new("RENBENEXBoxGuest.sys", FamilyGuest, ""), new("RENBENEXBoxMouse.sys", FamilyGuest, ""),
        new("RENBENEXBoxSF.sys", FamilyGuest, ""), new("RENBENEXBoxWddm.sys", FamilyGuest, ""),
        new("RENBENEXBoxVideo.sys", FamilyGuest, ""),
    ];

    /// <summary>
    /// Unanchored substring test that is case-insensitive, so any value containing one of the
    /// alternatives matches, for example "MyGBozTool.exe" through "gboz". CultureInvariant keeps
    /// case folding independent of the current culture.
    /// </summary>
    private static readonly Regex HeuristicRx = new(
        "vbox|gboz|gpmbox|virtualbox|gpmrealbox", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Matching is exact on the whole name, never by prefix or substring, so "VBoxSup.sys" does not
    /// match the service "VBoxSup"; it is found only through MatchDriverFile.
    /// </summary>
    public static Match? MatchService(string name) => Lookup(Services, name);
    public static Match? MatchNetComponent(string id) => Lookup(NetComponents, id);
    public static Match? MatchHardwareId(string id) => Lookup(HardwareIds, id);
    public static Match? MatchDriverFile(string fileName) => Lookup(DriverFiles, fileName);

    /// <summary>Tên tiến trình (có thể có đuôi .exe).</summary>
    public static Match? MatchProcess(string processName)
    {
        // Only one trailing ".exe" is removed, in any case, so "VBoxSVC.EXE" and "VBoxSVC" both
        // hit the table, while "VBoxSVC.com" does not. The null check lets null reach Lookup,
        // which returns null for it.
        if (processName is not null && processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            processName = processName.Substring(0, processName.Length - 4);
        return Lookup(Processes, processName);
    }

    /// <summary>
    /// Returns true as soon as any non-empty argument contains a keyword. Null or empty arguments
    /// are skipped, and a call with no arguments returns false.
    /// </summary>
    public static bool LooksRelated(params string[] values)
        => values.Any(v => !string.IsNullOrEmpty(v) && HeuristicRx.IsMatch(v));

    /// <summary>
    /// File binary ngoài tòa nhà có an toàn để XÓA CƯỠNG BỨC (khi admin chủ động bấm Dọn) không.
    /// Phải nằm dưới %SystemRoot% VÀ (đã biết theo từ điển HOẶC tên có chữ khóa) — không bao giờ
    /// xóa file lạ (vd svchost.exe...).
    /// </summary>
    public static bool IsDeletableBinary(string path, string windowsDir)
    {
        if (string.IsNullOrEmpty(path)) return false;
        // TrimEnd removes every trailing backslash before exactly one is added back, so
        // "C:\Windows" and "C:\Windows\" both become "C:\Windows\". The trailing separator stops
        // "C:\WindowsOld\a.sys" from counting as being under "C:\Windows".
        var root = windowsDir.TrimEnd('\\') + "\\";
        if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase)) return false;
        var name = ImagePathResolver.SafeFileName(path);
        // The file name is checked only through the driver-file table or the keyword regex, never
        // through the folder. So "C:\Windows\VBoxTools\svchost.exe" is rejected because its file
        // name matches neither, while "C:\Windows\System32\drivers\VBoxSup.sys" passes through the
        // table.
        return MatchDriverFile(name) is not null || HeuristicRx.IsMatch(name);
    }

    private static Match? Lookup(KnownName[] list, string? name)
    {
        // Null or empty names return null before the scan, so no caller-side null check is needed.
        if (string.IsNullOrEmpty(name)) return null;
        // Linear scan in table order, where the first row with an equal name wins. The comparison
        // is ordinal and case-insensitive, so it is independent of culture.
        foreach (var k in list)
            if (string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase))
                return new Match(k.Name, k.Family, k.Description);
        // A name not found in the table gives null, which callers treat as unknown.
        return null;
    }
}
