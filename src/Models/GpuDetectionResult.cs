namespace WarriorsLauncher.Models;

/// <summary>
/// The adapter that GPU detection picked and the preset it recommends. A new instance stands for
/// "nothing detected" and recommends Balanced.
/// </summary>
public sealed record GpuDetectionResult
{
    public bool Found { get; init; }
    public string DisplayName { get; init; } = "";
    public ulong VramMb { get; init; }
    /// <summary>"low", "mid" or "high"; empty when nothing was found.</summary>
    public string TierKey { get; init; } = "";
    public GraphicsPresetKind Recommended { get; init; } = GraphicsPresetKind.Balanced;
    public int TableVersion { get; init; }
    /// <summary>Vendor and device id in hex, as VVVV:DDDD.</summary>
    public string AdapterId { get; init; } = "";

    /// <summary>Reads a preset combo value (performance, balanced, quality, custom), case ignored.</summary>
    public static bool TryParsePreset(string value, out GraphicsPresetKind kind)
    {
        switch (value.Trim().ToLowerInvariant())
        {
            case "performance": kind = GraphicsPresetKind.Performance; return true;
            case "balanced": kind = GraphicsPresetKind.Balanced; return true;
            case "quality": kind = GraphicsPresetKind.Quality; return true;
            case "custom": kind = GraphicsPresetKind.Custom; return true;
            default: kind = GraphicsPresetKind.Custom; return false;
        }
    }

    public static string PresetKey(GraphicsPresetKind kind) => kind.ToString().ToLowerInvariant();
}
