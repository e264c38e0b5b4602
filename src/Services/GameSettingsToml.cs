/*
 * Keeps the runtime's settings.toml in the port root in step with LauncherSettings.
 * ApplyFromLauncher reads any existing file as flat key = value pairs and overwrites the keys the
 * launcher owns. It keeps keys it does not know, then rewrites the whole file: known keys in a
 * fixed order, unknown keys sorted, and a [warriors_launcher] section last. LoadInto goes the
 * other way, copying parsed values into the settings with clamps and a legacy fsr fallback. Both
 * directions share ParseFlat, Quote and Unquote, and both leave GraphicsApi as "d3d12".
 */
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WarriorsLauncher.Models;

namespace WarriorsLauncher.Services;

/// <summary>
/// Writes settings.toml for the runtime. graphics_api is always "d3d12".
/// </summary>
public static class GameSettingsToml
{
    public static string PathFor(LauncherSettings settings)
        => Path.Combine(settings.PortRoot, "settings.toml");

    public static void ApplyFromLauncher(LauncherSettings settings)
    {
        Directory.CreateDirectory(settings.PortRoot);
        string path = PathFor(settings);
        // The old file is parsed first so that keys the launcher does not manage survive the
        // rewrite.
        Dictionary<string, string> root = File.Exists(path)
            ? ParseFlat(File.ReadAllText(path))
            : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Strings are quoted, booleans are written bare as true/false, and numbers use the
        // invariant culture so the output does not depend on the user's locale.
        root["display_mode"] = Quote(settings.DisplayMode);
        root["width"] = settings.Width.ToString(CultureInfo.InvariantCulture);
        root["height"] = settings.Height.ToString(CultureInfo.InvariantCulture);
        root["fps_cap"] = settings.FpsCap.ToString(CultureInfo.InvariantCulture);
        root["vsync"] = settings.VSync ? "true" : "false";
        root["render_percent"] = settings.RenderPercent.ToString(CultureInfo.InvariantCulture);
        root["upscaler"] = Quote(settings.Upscaler);
        root["upscale_quality"] = Quote(settings.UpscaleQuality);
        root["frame_generation"] = Quote(settings.FrameGeneration);
        root["dlss_preset"] = Quote(settings.DlssPreset);
        root["sharpness"] = settings.Sharpness.ToString(CultureInfo.InvariantCulture);
        root["fsr"] = settings.Fsr.ToString(CultureInfo.InvariantCulture);
        root["anisotropic_filtering"] = settings.Anisotropic.ToString(CultureInfo.InvariantCulture);
        root["perf_overlay"] = settings.PerfOverlay.ToString(CultureInfo.InvariantCulture);
        root["keyboard_controls"] = settings.KeyboardControls ? "true" : "false";
        root["invert_camera_y"] = settings.InvertCameraY ? "true" : "false";
        root["vibration"] = settings.Vibration ? "true" : "false";
        root["custom_textures"] = settings.CustomTextures ? "true" : "false";
        root["dump_textures"] = settings.DumpTextures ? "true" : "false";
        root["filmic"] = settings.Filmic ? "true" : "false";
        root["filmic_strength"] = settings.FilmicStrength.ToString(CultureInfo.InvariantCulture);
        root["filmic_grain"] = settings.FilmicGrain.ToString(CultureInfo.InvariantCulture);
        root["filmic_vignette"] = settings.FilmicVignette.ToString(CultureInfo.InvariantCulture);
        // A null LUT is written as an empty quoted string.
        root["filmic_lut"] = Quote(settings.FilmicLut ?? "");
        root["scene_glow"] = settings.SceneGlow ? "true" : "false";
        root["scene_glow_strength"] = settings.SceneGlowStrength.ToString(CultureInfo.InvariantCulture);
        // A blank resampler is written as "linear".
        root["audio_resampler"] = Quote(string.IsNullOrWhiteSpace(settings.AudioResampler) ? "linear" : settings.AudioResampler);
        root["pipeline_cache"] = settings.PipelineCache ? "true" : "false";
        root["gpu_skinning"] = settings.GpuSkinning ? "true" : "false";

        // Filled in only when absent, so values set by hand in the file are kept.
        if (!root.ContainsKey("texture_dump_format"))
            root["texture_dump_format"] = "0";
        if (!root.ContainsKey("join_ip"))
            root["join_ip"] = Quote("");

        // Forces both the in-memory settings and the file, whatever was there before.
        settings.GraphicsApi = "d3d12";
        root["graphics_api"] = Quote("d3d12");

        var launcher = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["language"] = settings.UserLanguage.ToString(CultureInfo.InvariantCulture),
            ["graphics_api"] = Quote("d3d12"),
        };

        string toml = FormatToml(root, launcher);
        // UTF-8 without a byte-order mark.
        File.WriteAllText(path, toml, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
    }

    public static void LoadInto(LauncherSettings settings)
    {
        string path = PathFor(settings);
        // With no file, every setting keeps its current value.
        if (!File.Exists(path))
            return;

        Dictionary<string, string> root = ParseFlat(File.ReadAllText(path));
        if (root.TryGetValue("display_mode", out var dm))
            settings.DisplayMode = Unquote(dm);
        // A key that is missing or does not parse leaves the setting as it is; uint.TryParse
        // rejects "-1" and "1.5".
        if (root.TryGetValue("width", out var w) && uint.TryParse(w, out var wv))
            settings.Width = wv;
        if (root.TryGetValue("height", out var h) && uint.TryParse(h, out var hv))
            settings.Height = hv;
        if (root.TryGetValue("fps_cap", out var f) && uint.TryParse(f, out var fv))
            settings.FpsCap = fv > 240 && fv != 1 ? 50 : fv;
        // Only the exact text "true" or "1" reads as on; "TRUE" or "yes" read as off.
        if (root.TryGetValue("vsync", out var vs))
            settings.VSync = vs is "true" or "1";
        if (root.TryGetValue("render_percent", out var rp) && uint.TryParse(rp, out var rpv))
            settings.RenderPercent = Math.Clamp(rpv, 25u, 200u);
        if (root.TryGetValue("upscaler", out var ups))
            settings.Upscaler = Unquote(ups);
        if (root.TryGetValue("upscale_quality", out var uq))
            settings.UpscaleQuality = Unquote(uq);
        if (root.TryGetValue("frame_generation", out var fg))
            settings.FrameGeneration = Unquote(fg);
        if (root.TryGetValue("dlss_preset", out var dp))
            settings.DlssPreset = Unquote(dp);
        if (root.TryGetValue("sharpness", out var sh) && uint.TryParse(sh, out var shv))
            settings.Sharpness = Math.Clamp(shv, 0u, 100u);
        if (root.TryGetValue("anisotropic_filtering", out var aniso) && uint.TryParse(aniso, out var anisov))
            settings.Anisotropic = anisov;
        if (root.TryGetValue("perf_overlay", out var po) && uint.TryParse(po, out var pov))
            settings.PerfOverlay = pov;
        if (root.TryGetValue("keyboard_controls", out var kbc))
            settings.KeyboardControls = kbc is "true" or "1";
        if (root.TryGetValue("invert_camera_y", out var ic))
            settings.InvertCameraY = ic is "true" or "1";
        if (root.TryGetValue("vibration", out var vib))
            settings.Vibration = vib is "true" or "1";
        if (root.TryGetValue("custom_textures", out var ct))
            settings.CustomTextures = ct is "true" or "1";
        if (root.TryGetValue("dump_textures", out var dt))
            settings.DumpTextures = dt is "true" or "1";
        if (root.TryGetValue("filmic", out var fk))
            settings.Filmic = fk is "true" or "1";
        if (root.TryGetValue("filmic_strength", out var fs) && uint.TryParse(fs, out var fsv))
            settings.FilmicStrength = Math.Clamp(fsv, 0u, 100u);
        if (root.TryGetValue("filmic_grain", out var fgn) && uint.TryParse(fgn, out var fgnv))
            settings.FilmicGrain = Math.Clamp(fgnv, 0u, 100u);
        if (root.TryGetValue("filmic_vignette", out var fvg) && uint.TryParse(fvg, out var fvgv))
            settings.FilmicVignette = Math.Clamp(fvgv, 0u, 100u);
        if (root.TryGetValue("filmic_lut", out var fl))
            settings.FilmicLut = Unquote(fl);
        if (root.TryGetValue("scene_glow", out var sg))
            settings.SceneGlow = sg is "true" or "1";
        if (root.TryGetValue("scene_glow_strength", out var sgs) && uint.TryParse(sgs, out var sgsv))
            settings.SceneGlowStrength = Math.Clamp(sgsv, 0u, 100u);
        if (root.TryGetValue("audio_resampler", out var ars))
            settings.AudioResampler = Unquote(ars);
        // These two work the other way round: only "false" or "0" switch them off, and any other
        // text leaves them on.
        if (root.TryGetValue("pipeline_cache", out var pc))
            settings.PipelineCache = pc is not ("false" or "0");
        if (root.TryGetValue("gpu_skinning", out var gs))
            settings.GpuSkinning = gs is not ("false" or "0");
        // Used only for files with no upscaler key, which ApplyFromLauncher always writes. Level 1
        // maps to ultra_quality, 2 to quality, 3 to balanced and 4 or more to performance, while 0
        // changes nothing.
        if (!root.ContainsKey("upscaler") && root.TryGetValue("fsr", out var fsr) && uint.TryParse(Unquote(fsr), out var fsrv) && fsrv > 0)
        {
            settings.Upscaler = "fsr";
            settings.UpscaleQuality = fsrv switch
            {
                1 => "ultra_quality",
                2 => "quality",
                3 => "balanced",
                _ => "performance",
            };
        }
        string text = File.ReadAllText(path);
        // Matches the first graphics_api in the raw text, quoted or not, and maps "vulkan" to
        // "d3d12".
        var m = Regex.Match(text, @"graphics_api\s*=\s*""?(?<v>[^""\r\n]+)""?", RegexOptions.IgnoreCase);
        if (m.Success)
        {
            string gapi = Unquote(m.Groups["v"].Value.Trim());
            settings.GraphicsApi = string.Equals(gapi, "vulkan", StringComparison.OrdinalIgnoreCase)
                ? "d3d12"
                : gapi;
        }
        // Whatever was read above, GraphicsApi ends up as "d3d12".
        if (settings.GraphicsApi != "d3d12")
            settings.GraphicsApi = "d3d12";
    }

    private static Dictionary<string, string> ParseFlat(string text)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Splits on '\n' only; the Trim below removes a trailing '\r', so CRLF files parse too.
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            // Section headers are skipped, so keys from every section merge into one map; a later
            // duplicate overwrites an earlier one, such as graphics_api from [warriors_launcher]
            // replacing the root value.
            if (line.Length == 0 || line.StartsWith('#') || line.StartsWith('['))
                continue;
            int eq = line.IndexOf('=');
            // Skips lines that have no '=' or that start with one.
            if (eq <= 0)
                continue;
            string key = line[..eq].Trim();
            // Values stay raw, with quotes kept. An inline comment stays in the value too: "width
            // = 1280 # x" gives "1280 # x", which then fails to parse and is ignored.
            string value = line[(eq + 1)..].Trim();
            // Language is kept out of the merged map, so it is written only in the launcher
            // section.
            if (key == "language")
                continue;
            result[key] = value;
        }

        return result;
    }

    private static string FormatToml(
        Dictionary<string, string> root,
        Dictionary<string, string> launcher)
    {
        var sb = new StringBuilder();
        sb.AppendLine("# Written by WarriorsLauncher");
        // Writes the known keys in this fixed order; any key that is not in the map is left out.
        foreach (string key in new[]
        {
            "display_mode", "width", "height", "render_percent", "fps_cap", "vsync",
            "upscaler", "upscale_quality", "frame_generation", "dlss_preset", "sharpness", "fsr",
            "anisotropic_filtering", "perf_overlay", "keyboard_controls", "invert_camera_y",
            "vibration", "custom_textures", "dump_textures", "texture_dump_format", "graphics_api", "join_ip",
            "filmic", "filmic_strength", "filmic_grain", "filmic_vignette", "filmic_lut",
            "scene_glow", "scene_glow_strength", "audio_resampler", "pipeline_cache", "gpu_skinning",
        })
        {
            if (root.TryGetValue(key, out var v))
                sb.AppendLine($"{key} = {v}");
        }

        // The second pass writes the remaining keys in ordinal order. The case list has to match
        // the array above plus "language", or a key would be written twice.
        foreach (var kv in root.OrderBy(k => k.Key, StringComparer.Ordinal))
        {
            switch (kv.Key)
            {
                case "display_mode" or "width" or "height" or "render_percent" or "fps_cap" or "vsync"
                    or "upscaler" or "upscale_quality" or "frame_generation" or "dlss_preset" or "sharpness" or "fsr"
                    or "anisotropic_filtering" or "perf_overlay" or "keyboard_controls" or "invert_camera_y"
                    or "vibration" or "custom_textures" or "dump_textures" or "texture_dump_format" or "graphics_api" or "join_ip"
                    or "filmic" or "filmic_strength" or "filmic_grain" or "filmic_vignette" or "filmic_lut"
                    or "scene_glow" or "scene_glow_strength" or "audio_resampler" or "pipeline_cache" or "gpu_skinning"
                    or "language":
                    break;
                default:
                    sb.AppendLine($"{kv.Key} = {kv.Value}");
                    break;
            }
        }

        sb.AppendLine();
        // Keys come out in insertion order: language first, then graphics_api.
        sb.AppendLine("[warriors_launcher]");
        foreach (var kv in launcher)
            sb.AppendLine($"{kv.Key} = {kv.Value}");

        sb.AppendLine();
        return sb.ToString();
    }

    /// <summary>
    /// Backslashes are escaped before quotes, so the backslash added for a quote is not doubled;
    /// a"b becomes "a\"b".
    /// </summary>
    private static string Quote(string s)
        => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

    private static string Unquote(string s)
    {
        s = s.Trim();
        // Reverses Quote only when both ends are quotes; any other value comes back trimmed but
        // otherwise as it was.
        if (s.Length >= 2 && s[0] == '"' && s[^1] == '"')
            return s[1..^1].Replace("\\\"", "\"").Replace("\\\\", "\\");
        return s;
    }
}
