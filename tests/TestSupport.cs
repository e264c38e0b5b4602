using WarriorsLauncher.Services;
using Xunit;

// launcher.json lives in the test folder and PATH is changed by one test, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WarriorsLauncher.Tests;

/// <summary>A project root of its own (port/ and assets/ below it), deleted afterwards.</summary>
internal sealed class TempProject : IDisposable
{
    public string Root { get; } = Directory.CreateTempSubdirectory("warriors-").FullName;

    public string Port => Path.Combine(Root, "port");

    public string Assets => Path.Combine(Root, "assets");

    public void Dispose() => Directory.Delete(Root, recursive: true);

    /// <summary>A file from the repository, such as stubs/Warriors.exe.</summary>
    public static string RepoFile(string relative)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, relative);
            if (File.Exists(candidate))
                return candidate;
        }

        throw new FileNotFoundException(relative);
    }
}

/// <summary>Collects reports as they are made, unlike Progress, which posts them later.</summary>
internal sealed class ListProgress : IProgress<IsoInstallProgress>
{
    public List<IsoInstallProgress> Reports { get; } = new();

    public void Report(IsoInstallProgress value) => Reports.Add(value);
}
