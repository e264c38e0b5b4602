using System.IO;

namespace WarriorsLauncher.Services;

/// <summary>The Advanced tab's upscaler runtime lines: which vendor DLLs sit in the port folder.</summary>
public static class UpscalerStatus
{
    private static readonly (string Runtime, string Dll)[] Runtimes =
    {
        ("AMD FidelityFX", "amd_fidelityfx_dx12.dll"),
        ("NVIDIA DLSS", "nvngx_dlss.dll"),
        ("Streamline", "sl.interposer.dll"),
        ("Intel XeSS", "libxess.dll"),
    };

    public static string Describe(string portRoot)
    {
        if (!Directory.Exists(portRoot))
            return $"Port folder not found: {portRoot}";
        var lines = new List<string> { "FSR 1.0 spatial: built into the host" };
        foreach (var (runtime, dll) in Runtimes)
            lines.Add($"{runtime} ({dll}): {(File.Exists(Path.Combine(portRoot, dll)) ? "found" : "missing")}");
        return string.Join(Environment.NewLine, lines);
    }
}
