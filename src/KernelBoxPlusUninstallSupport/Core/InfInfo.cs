/*
 * Parses INF text into three parts: the service names from AddService directives, the hardware ids
 * listed on model lines, and the first Provider value. Parse runs one compiled regex per property
 * and builds a new instance from the results, so nothing is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UninstallSupport.Core;

/// <summary>
/// Thông tin parse từ file .inf (nằm trong DriverStore): service cài đặt, hardware id,
/// provider. Dùng để chống xóa nhầm hardware id dùng chung (vd root\VBoxSup) khi gỡ lẻ.
/// </summary>
internal sealed class InfInfo
{
    private static readonly Regex AddServiceRx = new(@"^\s*AddService\s*=\s*([^,;\s]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
    /// <summary>
    /// Matches lines shaped like "%token% = section, id1, id2" and captures everything after the
    /// first comma, up to a semicolon or end of line. For example, "%Dev% = Inst, root\VBoxSup,
    /// PCI\X ; note" captures "root\VBoxSup, PCI\X ", which Parse then splits on commas and trims
    /// into two ids.
    /// </summary>
    private static readonly Regex ModelRx = new(@"^\s*%[^%\r\n]+%\s*=\s*[^,;\r\n]+,\s*([^;\r\n]+)", RegexOptions.Multiline);
    /// <summary>
    /// Manufacturer lines have the same "%token% = section, ..." shape but list platform
    /// decorations. This anchored pattern drops entries such as "NTamd64" or "NTamd64.10.0" so they
    /// are not taken for hardware ids.
    /// </summary>
    private static readonly Regex DecorationRx = new(@"^NT(x86|amd64|arm64|ia64|arm)?(\.[\d.]+)?$", RegexOptions.IgnoreCase);
    private static readonly Regex ProviderRx = new(@"^\s*Provider\s*=\s*([^;\r\n]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);

    public IReadOnlyList<string> Services { get; private set; } = Array.Empty<string>();
    public IReadOnlyList<string> HardwareIds { get; private set; } = Array.Empty<string>();
    public string Provider { get; private set; } = "";

    /// <summary>
    /// Each list is de-duplicated case-insensitively, and Distinct keeps the first spelling seen.
    /// Only the first Provider line is used. Text with no matches gives empty lists and an empty
    /// Provider rather than nulls.
    /// </summary>
    public static InfInfo Parse(string text) => new()
    {
        Services = AddServiceRx.Matches(text)
            .Select(m => m.Groups[1].Value.Trim())
            .Where(s => s.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList(),
        HardwareIds = ModelRx.Matches(text)
            .SelectMany(m => m.Groups[1].Value.Split(','))
            .Select(s => s.Trim())
            .Where(s => s.Length > 0 && !DecorationRx.IsMatch(s))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList(),
        Provider = ProviderRx.Match(text) is { Success: true } pm ? pm.Groups[1].Value.Trim() : "",
    };
}
