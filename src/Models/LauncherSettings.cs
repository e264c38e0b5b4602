using System.IO;
using System.Text.Json;

namespace WarriorsLauncher.Models;

/// <summary>
/// The launcher's own settings, kept as launcher.json next to the launcher. The game reads the
/// same values from port/settings.toml and port/language.cfg, written by the services.
/// </summary>
public sealed class LauncherSettings
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public uint UserLanguage { get; set; } = 1;
    public string UiLocale { get; set; } = "en";
    public string IsoPath { get; set; } = "";
    public string PortRoot { get; set; } = "";
    public string AssetsRoot { get; set; } = "";

    public string GraphicsApi { get; set; } = "d3d12";
    public string DisplayMode { get; set; } = "borderless";
    /// <summary>0 x 0 means the desktop size.</summary>
    public uint Width { get; set; }
    public uint Height { get; set; }
    public uint FpsCap { get; set; } = 60;
    public bool VSync { get; set; } = true;
    public uint RenderPercent { get; set; } = 100;
    public uint PerfOverlay { get; set; }

    public string Upscaler { get; set; } = "off";
    public string UpscaleQuality { get; set; } = "quality";
    public string FrameGeneration { get; set; } = "off";
    public string DlssPreset { get; set; } = "default";
    public uint Sharpness { get; set; }
    public uint Anisotropic { get; set; }

    public bool Filmic { get; set; }
    public uint FilmicStrength { get; set; }
    public uint FilmicGrain { get; set; }
    public uint FilmicVignette { get; set; }
    public string? FilmicLut { get; set; }
    public bool SceneGlow { get; set; }
    public uint SceneGlowStrength { get; set; }

    public string AudioResampler { get; set; } = "linear";
    public bool PipelineCache { get; set; } = true;
    public bool GpuSkinning { get; set; } = true;
    public bool CustomTextures { get; set; }
    public bool DumpTextures { get; set; }

    public bool KeyboardControls { get; set; } = true;
    public bool InvertCameraY { get; set; }
    public bool Vibration { get; set; } = true;

    /// <summary>Empty until a preset is chosen, so the first start applies the recommended one.</summary>
    public string GraphicsPreset { get; set; } = "";
    public bool GpuPresetAutoApplied { get; set; }
    public string? GpuId { get; set; }
    public int GpuTierTableVersion { get; set; }

    /// <summary>
    /// The legacy fsr level, derived from the upscaler: the reverse of the mapping that
    /// GameSettingsToml.LoadInto reads from an older file.
    /// </summary>
    public uint Fsr => Upscaler != "fsr" ? 0u : UpscaleQuality switch
    {
        "ultra_quality" => 1u,
        "quality" => 2u,
        "balanced" => 3u,
        "performance" or "ultra_performance" => 4u,
        _ => 0u,
    };

    private static string FilePath => Path.Combine(AppContext.BaseDirectory, "launcher.json");

    /// <summary>A missing or unreadable file gives the defaults.</summary>
    public static LauncherSettings Load()
    {
        try
        {
            if (File.Exists(FilePath))
                return JsonSerializer.Deserialize<LauncherSettings>(File.ReadAllText(FilePath)) ?? new LauncherSettings();
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            // falls through to the defaults
        }

        return new LauncherSettings();
    }

    public void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(this, JsonOptions));

    /// <summary>Fills blank folders from the project root; values already set stay.</summary>
    public void EnsureDefaults(string projectRoot)
    {
        if (string.IsNullOrWhiteSpace(PortRoot))
            PortRoot = Path.Combine(projectRoot, "port");
        if (string.IsNullOrWhiteSpace(AssetsRoot))
            AssetsRoot = Path.Combine(projectRoot, "assets");
    }

    /// <summary>The internal render scale each upscaler quality renders at; native is 100.</summary>
    public static uint SuggestedRenderPercent(string quality) => quality switch
    {
        "ultra_quality" => 77,
        "quality" => 67,
        "balanced" => 59,
        "performance" => 50,
        "ultra_performance" => 33,
        _ => 100,
    };
}
