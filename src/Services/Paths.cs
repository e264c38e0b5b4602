using System.IO;

namespace WarriorsLauncher.Services;

/// <summary>Finds the project folders and the programs the launcher starts.</summary>
public static class Paths
{
    /// <summary>
    /// The first folder from the launcher's own folder upwards that holds a port folder; the
    /// launcher's folder when none does.
    /// </summary>
    public static string FindProjectRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "port")))
                return dir.FullName;
        }

        return AppContext.BaseDirectory;
    }

    /// <summary>
    /// port/Warriors.exe, else the first Warriors.exe below port (a zip extracted into a
    /// subfolder), else port/Warriors.exe again: callers test File.Exists.
    /// </summary>
    public static string FindWarriorsExe(string portRoot)
    {
        string direct = Path.Combine(portRoot, "Warriors.exe");
        if (File.Exists(direct) || !Directory.Exists(portRoot))
            return direct;
        var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
        return Directory.EnumerateFiles(portRoot, "Warriors.exe", options).FirstOrDefault() ?? direct;
    }

    /// <summary>extract-xiso(.exe) in the project root, then on PATH; null when there is none.</summary>
    public static string? FindExtractXiso(string projectRoot)
    {
        var folders = new List<string> { projectRoot };
        folders.AddRange((Environment.GetEnvironmentVariable("PATH") ?? "")
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        foreach (string folder in folders)
        {
            foreach (string name in new[] { "extract-xiso.exe", "extract-xiso" })
            {
                string candidate = Path.Combine(folder, name);
                if (File.Exists(candidate))
                    return candidate;
            }
        }

        return null;
    }
}
