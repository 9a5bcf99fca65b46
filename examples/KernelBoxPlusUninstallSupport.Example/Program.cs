/*
 * Runs each command-line argument through the Core lookups and prints what they return. An
 * argument that ends in .inf and names an existing file is parsed, and only its services and
 * hardware IDs are looked up. Any other argument is passed to every matcher, then to LooksRelated
 * and IsDeletableBinary, checked against the Windows directory.
 */
using System;
using System.IO;
using UninstallSupport.Core;

// Ví dụ dùng Core: mỗi tham số là một file .inf hoặc một tên cần tra trong từ điển.
if (args.Length == 0)
{
    Console.WriteLine("Cách dùng: KernelBoxPlusUninstallSupport.Example <file.inf | tên dịch vụ / thành phần mạng / hardware id / file / tiến trình / đường dẫn>...");
    return;
}

// Falls back to C:\Windows when SystemRoot is unset, for example when run off Windows; the value
// is used only by IsDeletableBinary.
var windowsDir = Environment.GetEnvironmentVariable("SystemRoot") ?? @"C:\Windows";
// Prints "-" when there is no match, so every output line still shows a value.
static string Show(KnownComponents.Match? m) => m is null ? "-" : $"{m.Name} | {m.Family} | {m.Description}";

foreach (var arg in args)
{
    // Because of the File.Exists check, a .inf path that does not exist is not parsed and is
    // looked up as a plain name instead.
    if (arg.EndsWith(".inf", StringComparison.OrdinalIgnoreCase) && File.Exists(arg))
    {
        var inf = InfInfo.Parse(File.ReadAllText(arg));
        Console.WriteLine($"{arg}: Provider = {inf.Provider}");
        foreach (var s in inf.Services) Console.WriteLine($"  Service {s}: {Show(KnownComponents.MatchService(s))}");
        foreach (var h in inf.HardwareIds) Console.WriteLine($"  HardwareId {h}: {Show(KnownComponents.MatchHardwareId(h))}");
        // Skips the per-name lookups, which are meant for arguments that are not INF files.
        continue;
    }
    Console.WriteLine(arg);
    Console.WriteLine($"  MatchService: {Show(KnownComponents.MatchService(arg))}");
    Console.WriteLine($"  MatchNetComponent: {Show(KnownComponents.MatchNetComponent(arg))}");
    Console.WriteLine($"  MatchHardwareId: {Show(KnownComponents.MatchHardwareId(arg))}");
    Console.WriteLine($"  MatchDriverFile: {Show(KnownComponents.MatchDriverFile(arg))}");
    Console.WriteLine($"  MatchProcess: {Show(KnownComponents.MatchProcess(arg))}");
    Console.WriteLine($"  LooksRelated: {KnownComponents.LooksRelated(arg)}");
    Console.WriteLine($"  IsDeletableBinary ({windowsDir}): {KnownComponents.IsDeletableBinary(arg, windowsDir)}");
}
