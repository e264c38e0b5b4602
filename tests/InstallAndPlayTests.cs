using System.Text;
using WarriorsLauncher.Models;
using WarriorsLauncher.Services;
using Xunit;

namespace WarriorsLauncher.Tests;

/// <summary>FIRST SETUP's install as Install_Click runs it, and Play with the game's stand-in.</summary>
public sealed class InstallAndPlayTests : IDisposable
{
    private readonly TempProject _project = new();

    public void Dispose() => _project.Dispose();

    private LauncherSettings Settings()
    {
        var settings = new LauncherSettings();
        settings.EnsureDefaults(_project.Root);
        return settings;
    }

    private string ImageOutside(string name, byte[] content)
    {
        string path = Path.Combine(_project.Root, "downloads", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, content);
        return path;
    }

    private Task Install(string iso, bool extract, IProgress<IsoInstallProgress>? progress = null, CancellationToken token = default)
        => new IsoInstaller().InstallIsoIntoAssetsAsync(iso, Settings().AssetsRoot, extract, Paths.FindExtractXiso(_project.Root), progress, token);

    [Fact]
    public async Task ImageIsPlacedIntoAssetsWithProgress()
    {
        var content = new byte[5 * 1024 * 1024 + 17];
        new Random(7).NextBytes(content);
        string iso = ImageOutside("The Warriors (Europe).iso", content);
        var progress = new ListProgress();

        await Install(iso, extract: false, progress);

        Assert.Equal(content, File.ReadAllBytes(Path.Combine(_project.Assets, "The Warriors (Europe).iso")));
        Assert.Equal(new IsoInstallProgress("Done", "", 1), progress.Reports[^1]);
        var copying = progress.Reports.Where(p => p.Phase == "Copying").ToList();
        Assert.Equal(2, copying.Count);
        Assert.Equal("5 / 5 MB", copying[^1].Detail);
        Assert.Equal(1.0, copying[^1].Fraction);
        Assert.True(GameProcess.IsGameInstalled(Settings()));
        Assert.Equal("Disc image: The Warriors (Europe).iso", GameProcess.DescribeInstall(Settings()));

        // Installing the file that already stands in assets copies nothing.
        var again = new ListProgress();
        await Install(Path.Combine(_project.Assets, "The Warriors (Europe).iso"), extract: false, again);
        Assert.DoesNotContain(again.Reports, p => p.Phase == "Copying");
    }

    [Fact]
    public async Task CancelledCopyLeavesNoImageBehind()
    {
        string iso = ImageOutside("w.iso", new byte[1024]);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Install(iso, extract: false, token: new CancellationToken(canceled: true)));

        Assert.Empty(Directory.EnumerateFiles(_project.Assets));
        Assert.False(GameProcess.IsGameInstalled(Settings()));
    }

    [Fact]
    public async Task ExtractWritesTheImagesTreeIntoAssets()
    {
        File.Copy(TempProject.RepoFile("stubs/extract-xiso"), Path.Combine(_project.Root, "extract-xiso"));
        string iso = ImageOutside("w.iso", XdvdfsImage.Build());
        var progress = new ListProgress();

        await Install(iso, extract: true, progress);

        Assert.Equal("XBEH", File.ReadAllText(Path.Combine(_project.Assets, "default.xbe")));
        Assert.Equal("intro", File.ReadAllText(Path.Combine(_project.Assets, "media", "intro.bik")));
        Assert.Contains(progress.Reports, p => p.Phase == "Extracting" && p.Fraction < 0);
        Assert.Equal("ISO + extracted files (w.iso)", GameProcess.DescribeInstall(Settings()));
    }

    [Fact]
    public async Task ExtractFailsWithoutTheToolOrOnAForeignImage()
    {
        string iso = ImageOutside("w.iso", new byte[64 * 1024]);
        string? path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", _project.Root);
        try
        {
            var missing = await Assert.ThrowsAnyAsync<Exception>(() => Install(iso, extract: true));
            Assert.Contains("extract-xiso", missing.Message);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        File.Copy(TempProject.RepoFile("stubs/extract-xiso"), Path.Combine(_project.Root, "extract-xiso"));
        var failed = await Assert.ThrowsAsync<InvalidOperationException>(() => Install(iso, extract: true));
        Assert.Contains("not an XDVDFS image", failed.Message);
    }

    [Fact]
    public void PlayStartsTheGameWithTheLanguageAndSettings()
    {
        var settings = Settings();
        Directory.CreateDirectory(_project.Port);
        Assert.Throws<FileNotFoundException>(() => GameProcess.Start(settings));
        File.Copy(TempProject.RepoFile("stubs/Warriors.exe"), Path.Combine(_project.Port, "Warriors.exe"));
        Assert.Throws<InvalidOperationException>(() => GameProcess.Start(settings));
        Directory.CreateDirectory(_project.Assets);
        File.WriteAllBytes(Path.Combine(_project.Assets, "w.iso"), new byte[16]);
        settings.UserLanguage = 3;
        settings.FpsCap = 144;

        using (var game = GameProcess.Start(settings))
            game.WaitForExit();

        string log = File.ReadAllText(Path.Combine(_project.Port, "logs", "stand-in.log"));
        Assert.Contains("XC_LANGUAGE=3\nXBE_LANGUAGE=3\nlanguage.cfg: 3\n", log);
        string toml = File.ReadAllText(GameSettingsToml.PathFor(settings));
        Assert.Contains("fps_cap = 144", toml);
        Assert.EndsWith("settings.toml:\n" + toml, log);
    }
}

/// <summary>
/// Builds a small XDVDFS image: the volume descriptor at sector 32, a root folder with default.xbe
/// and a media folder holding intro.bik.
/// </summary>
internal static class XdvdfsImage
{
    private const int Sector = 2048;

    public static byte[] Build()
    {
        var image = new byte[38 * Sector];
        byte[] media = Table(("intro.bik", 36, 5, 0x20));
        byte[] root = Table(("default.xbe", 35, 4, 0x20), ("media", 34, (uint)media.Length, 0x10));
        byte[] magic = Encoding.ASCII.GetBytes("MICROSOFT*XBOX*MEDIA");
        magic.CopyTo(image, 32 * Sector);
        BitConverter.GetBytes(33u).CopyTo(image, 32 * Sector + 20);
        BitConverter.GetBytes((uint)root.Length).CopyTo(image, 32 * Sector + 24);
        magic.CopyTo(image, 32 * Sector + 0x7EC);
        root.CopyTo(image, 33 * Sector);
        media.CopyTo(image, 34 * Sector);
        Encoding.ASCII.GetBytes("XBEH").CopyTo(image, 35 * Sector);
        Encoding.ASCII.GetBytes("intro").CopyTo(image, 36 * Sector);
        return image;
    }

    /// <summary>A directory table whose entries form a chain: each one's right child is the next.</summary>
    private static byte[] Table(params (string Name, uint Sector, uint Size, byte Attributes)[] entries)
    {
        var table = new List<byte>();
        for (int i = 0; i < entries.Length; i++)
        {
            var e = entries[i];
            int next = (table.Count + 14 + e.Name.Length + 3) / 4;
            table.AddRange(BitConverter.GetBytes((ushort)0));
            table.AddRange(BitConverter.GetBytes((ushort)(i + 1 < entries.Length ? next : 0)));
            table.AddRange(BitConverter.GetBytes(e.Sector));
            table.AddRange(BitConverter.GetBytes(e.Size));
            table.Add(e.Attributes);
            table.Add((byte)e.Name.Length);
            table.AddRange(Encoding.ASCII.GetBytes(e.Name));
            while (table.Count % 4 != 0)
                table.Add(0xFF);
        }

        return table.ToArray();
    }
}
