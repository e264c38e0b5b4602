/*
 * Checks that the port executable and a game image exist, writes the language and settings files
 * the game reads, and launches the executable. Start is the only method here that spawns a
 * process. It calls WriteLanguageSidecar and GameSettingsToml.ApplyFromLauncher just before
 * launching, so both files match the current settings. DescribeInstall and IsGameInstalled only
 * inspect the assets folder, to report install state.
 */
using System.Diagnostics;
using System.IO;
using WarriorsLauncher.Models;

namespace WarriorsLauncher.Services;

public static class GameProcess
{
    public static Process Start(LauncherSettings settings)
    {
        string exe = Paths.FindWarriorsExe(settings.PortRoot);
        if (!File.Exists(exe))
            throw new FileNotFoundException("Warriors.exe not found. Extract Warriors.zip into the port/ folder first.", exe);

        string assets = settings.AssetsRoot;
        // Only ISOs directly in the assets folder count. The Directory.Exists guard stops
        // EnumerateFiles from throwing when the folder is missing.
        bool hasIso = Directory.Exists(assets) && Directory.EnumerateFiles(assets, "*.iso").Any();
        bool hasDefault = File.Exists(Path.Combine(assets, "default.xbe"));

        if (!hasIso && !hasDefault)
            throw new InvalidOperationException("No game in assets. Use SETUP to place your EUR ISO (or extracted default.xbe) into assets/.");

        // These writes happen only after both checks pass, so a failed check leaves existing files
        // untouched.
        WriteLanguageSidecar(settings);
        GameSettingsToml.ApplyFromLauncher(settings);

        // UseShellExecute must be false for the Environment entries to reach the child process;
        // the language is passed both here and in language.cfg.
        var psi = new ProcessStartInfo
        {
            FileName = exe,
            WorkingDirectory = Path.GetDirectoryName(exe)!,
            UseShellExecute = false,
            Environment =
            {
                ["XBE_LANGUAGE"] = settings.UserLanguage.ToString(),
                ["XC_LANGUAGE"] = settings.UserLanguage.ToString(),
            },
        };

        var process = Process.Start(psi);
        if (process is null)
            throw new InvalidOperationException("Failed to start Warriors.exe");

        return process;
    }

    /// <summary>Writes the language file into the port root next to Warriors.exe.</summary>
    public static void WriteLanguageSidecar(LauncherSettings settings)
    {
        string root = settings.PortRoot;
        Directory.CreateDirectory(root);
        // Writes only the language value's text, in ASCII, with no newline, and overwrites any
        // earlier file.
        File.WriteAllText(Path.Combine(root, "language.cfg"), settings.UserLanguage.ToString(), System.Text.Encoding.ASCII);
    }

    public static string DescribeInstall(LauncherSettings settings)
    {
        string a = settings.AssetsRoot;
        if (!Directory.Exists(a))
            return "assets/ missing — run SETUP";
        // isos[0] is whichever file enumeration returns first; the file system does not promise an
        // order.
        var isos = Directory.EnumerateFiles(a, "*.iso").Select(Path.GetFileName!).ToList();
        bool def = File.Exists(Path.Combine(a, "default.xbe"));
        if (isos.Count == 0 && !def)
            return "No ISO / default.xbe in assets";
        // When both forms are present, the ISO name is the one shown.
        if (isos.Count > 0 && def)
            return $"ISO + extracted files ({isos[0]})";
        if (isos.Count > 0)
            return $"Disc image: {isos[0]}";
        return "Extracted files (default.xbe)";
    }

    /// <summary>True when SETUP has put a disc image or extracted tree in assets/.</summary>
    public static bool IsGameInstalled(LauncherSettings settings)
    {
        string a = settings.AssetsRoot;
        if (!Directory.Exists(a))
            return false;
        // A default.xbe decides the result without enumerating. Enumeration errors count as not
        // installed, although Start itself does not catch them.
        if (File.Exists(Path.Combine(a, "default.xbe")))
            return true;
        try
        {
            return Directory.EnumerateFiles(a, "*.iso").Any();
        }
        catch
        {
            return false;
        }
    }
}
