using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using WarriorsLauncher.Models;

namespace WarriorsLauncher.Services;

/// <summary>
/// Finds the display adapters, picks the one the game will use and its tier, and recommends the
/// preset for that tier.
/// </summary>
public static class GpuDetect
{
    /// <summary>Version of the tier rules below; stored so a change of rules can be noticed.</summary>
    public const int TierTableVersion = 1;

    private const ulong GiB = 1024UL * 1024 * 1024;
    private const string DisplayClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

    /// <summary>Reads the adapters through WMI (Windows only) and picks one.</summary>
    public static GpuDetectionResult Detect()
    {
        var adapters = new List<GpuAdapterInfo>();
        using var displayClass = Registry.LocalMachine.OpenSubKey(DisplayClassKey);
        using var searcher = new ManagementObjectSearcher("SELECT Name, PNPDeviceID, AdapterRAM FROM Win32_VideoController");
        foreach (ManagementBaseObject mo in searcher.Get())
        {
            string name = mo["Name"] as string ?? "";
            string pnp = mo["PNPDeviceID"] as string ?? "";
            uint vendor = HexAfter(pnp, "VEN_");
            // AdapterRAM is a 32-bit value, so it stops at 4 GiB; the driver's registry entry
            // holds the full size.
            ulong vram = RegistryVram(displayClass, name) ?? Convert.ToUInt64(mo["AdapterRAM"] ?? 0u, CultureInfo.InvariantCulture);
            adapters.Add(new GpuAdapterInfo
            {
                Name = name,
                VendorId = vendor,
                DeviceId = HexAfter(pnp, "DEV_"),
                DedicatedVramBytes = vram,
                Kind = KindFor(vendor, name),
            });
        }

        return Detect(adapters);
    }

    /// <summary>
    /// Skips software adapters, prefers discrete ones, then the most VRAM. Integrated or under
    /// 4 GiB is low (Performance), under 8 GiB mid (Balanced), otherwise high (Quality).
    /// </summary>
    public static GpuDetectionResult Detect(IEnumerable<GpuAdapterInfo> adapters)
    {
        var best = adapters
            .Where(a => a.Kind != GpuKind.Software)
            .OrderByDescending(a => a.Kind == GpuKind.Discrete)
            .ThenByDescending(a => a.DedicatedVramBytes)
            .FirstOrDefault();
        if (best is null)
            return new GpuDetectionResult { TableVersion = TierTableVersion };

        var (tier, preset) = best.Kind == GpuKind.Integrated || best.DedicatedVramBytes < 4 * GiB
            ? ("low", GraphicsPresetKind.Performance)
            : best.DedicatedVramBytes < 8 * GiB
                ? ("mid", GraphicsPresetKind.Balanced)
                : ("high", GraphicsPresetKind.Quality);
        return new GpuDetectionResult
        {
            Found = true,
            DisplayName = best.Name,
            VramMb = best.DedicatedVramBytes / (1024 * 1024),
            TierKey = tier,
            Recommended = preset,
            TableVersion = TierTableVersion,
            AdapterId = $"{best.VendorId:X4}:{best.DeviceId:X4}",
        };
    }

    private static GpuKind KindFor(uint vendor, string name) => vendor switch
    {
        0x10DE or 0x1002 => GpuKind.Discrete,
        0x8086 => name.Contains("Arc", StringComparison.OrdinalIgnoreCase) ? GpuKind.Discrete : GpuKind.Integrated,
        0x1414 => GpuKind.Software,
        _ => GpuKind.Unknown,
    };

    private static uint HexAfter(string pnp, string tag)
    {
        var m = Regex.Match(pnp, Regex.Escape(tag) + "([0-9A-Fa-f]{4})");
        return m.Success ? uint.Parse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0;
    }

    /// <summary>HardwareInformation.qwMemorySize of the display adapter entry whose DriverDesc is the name.</summary>
    private static ulong? RegistryVram(RegistryKey? cls, string name)
    {
        if (cls is null)
            return null;
        foreach (string sub in cls.GetSubKeyNames())
        {
            try
            {
                using var key = cls.OpenSubKey(sub);
                if (key?.GetValue("DriverDesc") as string != name)
                    continue;
                switch (key.GetValue("HardwareInformation.qwMemorySize"))
                {
                    case long q: return (ulong)q;
                    case byte[] { Length: >= 8 } raw: return BitConverter.ToUInt64(raw, 0);
                }
            }
            catch (System.Security.SecurityException)
            {
                // entries such as Properties are not readable
            }
        }

        return null;
    }
}
