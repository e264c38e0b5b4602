using WarriorsLauncher.Models;

namespace WarriorsLauncher.Services;

/// <summary>
/// The Video tab's presets: each bundles upscaler, filmic and filtering. The render scale always
/// follows the upscale quality.
/// </summary>
public static class GraphicsPresets
{
    private sealed record Bundle(string Upscaler, string UpscaleQuality, uint Anisotropic, bool Filmic, bool SceneGlow);

    private static readonly Dictionary<GraphicsPresetKind, Bundle> Bundles = new()
    {
        [GraphicsPresetKind.Performance] = new Bundle("fsr", "performance", 4, Filmic: false, SceneGlow: false),
        [GraphicsPresetKind.Balanced] = new Bundle("fsr", "quality", 8, Filmic: true, SceneGlow: false),
        [GraphicsPresetKind.Quality] = new Bundle("off", "native", 16, Filmic: true, SceneGlow: true),
    };

    /// <summary>Sets the preset's values and its name; Custom changes nothing.</summary>
    public static void Apply(LauncherSettings settings, GraphicsPresetKind kind)
    {
        if (!Bundles.TryGetValue(kind, out var b))
            return;
        settings.Upscaler = b.Upscaler;
        settings.UpscaleQuality = b.UpscaleQuality;
        settings.RenderPercent = LauncherSettings.SuggestedRenderPercent(b.UpscaleQuality);
        settings.Anisotropic = b.Anisotropic;
        settings.Filmic = b.Filmic;
        settings.SceneGlow = b.SceneGlow;
        settings.GraphicsPreset = GpuDetectionResult.PresetKey(kind);
    }

    /// <summary>The preset whose values the settings hold exactly, else Custom.</summary>
    public static GraphicsPresetKind DetectCurrent(LauncherSettings settings)
    {
        foreach (var (kind, b) in Bundles)
        {
            if (settings.Upscaler == b.Upscaler &&
                settings.UpscaleQuality == b.UpscaleQuality &&
                settings.RenderPercent == LauncherSettings.SuggestedRenderPercent(b.UpscaleQuality) &&
                settings.Anisotropic == b.Anisotropic &&
                settings.Filmic == b.Filmic &&
                settings.SceneGlow == b.SceneGlow)
                return kind;
        }

        return GraphicsPresetKind.Custom;
    }

    /// <summary>Records which adapter and tier table the last detection used.</summary>
    public static void StoreDetection(LauncherSettings settings, GpuDetectionResult gpu)
    {
        settings.GpuId = gpu.Found ? gpu.AdapterId : "";
        settings.GpuTierTableVersion = gpu.TableVersion;
    }
}
