/*
 * Tests the launcher's settings files: launcher.json beside the test binary, and settings.toml and
 * language.cfg in the port folder of a temporary project. They also cover the languages read from
 * a disc image's name, the choice of language from the OS culture, and the search for
 * Warriors.exe. Each test gets its own TempProject, and launcher.json is deleted before and after
 * each test, so no test reads another's saved settings. The services are called in the window's
 * order: EnsureDefaults, Save, then ApplyFromLauncher and WriteLanguageSidecar.
 */
using System.Globalization;
using WarriorsLauncher.Models;
using WarriorsLauncher.Services;
using Xunit;

namespace WarriorsLauncher.Tests;

/// <summary>The start, Save and the language, through the services in the window's order.</summary>
public sealed class LauncherSettingsTests : IDisposable
{
    /// <summary>
    /// Load and Save use this one file, shared by every test, which is why it is cleared in both
    /// the constructor and Dispose.
    /// </summary>
    private static readonly string LauncherJson = Path.Combine(AppContext.BaseDirectory, "launcher.json");
    private readonly TempProject _project = new();

    /// <summary>
    /// File.Delete does not throw when the file is absent, so each test starts with no saved
    /// launcher.json.
    /// </summary>
    public LauncherSettingsTests() => File.Delete(LauncherJson);

    public void Dispose()
    {
        File.Delete(LauncherJson);
        _project.Dispose();
    }

    [Fact]
    public void StartLetsSettingsTomlWinOverLauncherJson()
    {
        var saved = new LauncherSettings { FpsCap = 120, DisplayMode = "windowed" };
        saved.EnsureDefaults(_project.Root);
        saved.Save();
        Directory.CreateDirectory(_project.Port);
        File.WriteAllText(Path.Combine(_project.Port, "settings.toml"), "fps_cap = 30\n");

        var settings = LauncherSettings.Load();
        // EnsureDefaults must run before LoadInto, because it points PortRoot at Root/port, where
        // the settings.toml written above lives.
        settings.EnsureDefaults(_project.Root);
        GameSettingsToml.LoadInto(settings);

        // settings.toml sets fps_cap = 30, which overrides the saved 120, while DisplayMode keeps
        // its launcher.json value because the toml has no key for it.
        Assert.Equal(30u, settings.FpsCap);
        Assert.Equal("windowed", settings.DisplayMode);
    }

    [Fact]
    public void LoadGivesDefaultsForAMissingOrUnreadableFile()
    {
        // With no launcher.json, Load returns defaults, and GraphicsPreset comes back empty.
        Assert.Equal("", LauncherSettings.Load().GraphicsPreset);
        // Malformed JSON does not make Load throw; it still gives the defaults of 60 fps and
        // language 1.
        File.WriteAllText(LauncherJson, "{ not json");
        var settings = LauncherSettings.Load();
        Assert.Equal(60u, settings.FpsCap);
        Assert.Equal(1u, settings.UserLanguage);

        settings.AssetsRoot = "/elsewhere/assets";
        // EnsureDefaults keeps an AssetsRoot that is already set, but still derives PortRoot from
        // the project root.
        settings.EnsureDefaults(_project.Root);
        Assert.Equal("/elsewhere/assets", settings.AssetsRoot);
        Assert.Equal(_project.Port, settings.PortRoot);
    }

    [Fact]
    public void SaveWritesAllThreeFilesAndKeepsForeignTomlKeys()
    {
        Directory.CreateDirectory(_project.Port);
        // my_mod is a key the launcher does not know and must survive the write; fps_cap = 25
        // should be replaced by 144.
        File.WriteAllText(Path.Combine(_project.Port, "settings.toml"), "my_mod = 7\nfps_cap = 25\n");
        var settings = new LauncherSettings
        {
            UserLanguage = 5, FpsCap = 144, Width = 1920, Height = 1080, VSync = false,
            Upscaler = "fsr", UpscaleQuality = "balanced", RenderPercent = 59, FilmicLut = "warm.cube",
        };

        // PersistAndApply's order.
        settings.EnsureDefaults(_project.Root);
        settings.Save();
        GameSettingsToml.ApplyFromLauncher(settings);
        GameProcess.WriteLanguageSidecar(settings);

        string toml = File.ReadAllText(Path.Combine(_project.Port, "settings.toml"));
        Assert.Contains("my_mod = 7", toml);
        // Upscaler "fsr" with quality "balanced" is written as the legacy level fsr = 3.
        Assert.Contains("fsr = 3", toml);
        Assert.Equal("5", File.ReadAllText(Path.Combine(_project.Port, "language.cfg")));

        var loaded = LauncherSettings.Load();
        loaded.EnsureDefaults(_project.Root);
        var fromToml = new LauncherSettings { PortRoot = _project.Port };
        GameSettingsToml.LoadInto(fromToml);
        // Both routes, launcher.json and settings.toml, must give back the same values.
        foreach (var back in new[] { loaded, fromToml })
        {
            Assert.Equal((144u, 1920u, 1080u, false), (back.FpsCap, back.Width, back.Height, back.VSync));
            Assert.Equal(("fsr", "balanced", 59u, "warm.cube"), (back.Upscaler, back.UpscaleQuality, back.RenderPercent, back.FilmicLut));
        }

        // UserLanguage is checked only on the launcher.json route.
        Assert.Equal(5u, loaded.UserLanguage);
    }

    [Fact]
    public void LegacyFsrLevelMapsToTheUpscalerAndBack()
    {
        Directory.CreateDirectory(_project.Port);
        File.WriteAllText(Path.Combine(_project.Port, "settings.toml"), "fsr = 4\n");
        var settings = new LauncherSettings { PortRoot = _project.Port };

        GameSettingsToml.LoadInto(settings);
        // The legacy level fsr = 4 is read back as the fsr upscaler with "performance" quality.
        Assert.Equal(("fsr", "performance", 4u), (settings.Upscaler, settings.UpscaleQuality, settings.Fsr));
        settings.UpscaleQuality = "ultra_quality";
        // Fsr is derived from the other fields: "ultra_quality" gives level 1.
        Assert.Equal(1u, settings.Fsr);
        settings.Upscaler = "dlss";
        // Any upscaler other than fsr gives level 0.
        Assert.Equal(0u, settings.Fsr);
        Assert.Equal((77u, 33u, 100u), (LauncherSettings.SuggestedRenderPercent("ultra_quality"),
            LauncherSettings.SuggestedRenderPercent("ultra_performance"), LauncherSettings.SuggestedRenderPercent("native")));
    }

    [Fact]
    public void LanguagesComeFromTheImageNameAndTheChoiceReachesTheGame()
    {
        // Languages come from the parenthesised list in the image name, in the order listed.
        Assert.Equal(new[] { "en", "fr", "de" },
            LanguageCatalog.DetectFromIsoName(@"C:\isos\The Warriors (Europe) (En,Fr,De).iso").Select(l => l.Code));
        // A "(Europe)" name with no language list gives five languages, and a name with no region
        // gives only English.
        Assert.Equal(5, LanguageCatalog.DetectFromIsoName("The Warriors (Europe).iso").Count);
        Assert.Equal(new[] { "en" }, LanguageCatalog.DetectFromIsoName("warriors.iso").Select(l => l.Code));

        // Language_Changed's order, for French.
        var settings = new LauncherSettings();
        settings.EnsureDefaults(_project.Root);
        // Id 4 is French, and CodeForId(4) gives "fr".
        settings.UserLanguage = 4;
        settings.UiLocale = LauncherText.CodeForId(4);
        settings.Save();
        GameProcess.WriteLanguageSidecar(settings);
        GameSettingsToml.ApplyFromLauncher(settings);

        Assert.Equal("fr", LauncherSettings.Load().UiLocale);
        Assert.Equal("4", File.ReadAllText(Path.Combine(_project.Port, "language.cfg")));
        // Line endings are normalised so the check holds on any platform. The id is written under
        // the [warriors_launcher] section.
        Assert.Contains("[warriors_launcher]\nlanguage = 4", File.ReadAllText(Path.Combine(_project.Port, "settings.toml")).ReplaceLineEndings("\n"));
        var text = LauncherText.ForLanguageId(4);
        Assert.Equal("ACCUEIL", text.NavHome);
        // Strings the French text does not translate, such as FirstSetup and OptBorderless, match
        // the English text.
        Assert.Equal(LauncherText.ForLanguageId(1).FirstSetup, text.FirstSetup);
        Assert.Equal("Borderless", text.OptBorderless);
    }

    [Fact]
    public void OsLanguageIsPreferredOnlyWhenTheImageHasIt()
    {
        // CurrentUICulture is shared state, so it is restored in finally even if an assertion
        // fails.
        var previous = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("de-AT");
            // With a de-AT culture, German (3) is chosen only when the image lists De. The Fr,En
            // image gives English (1), and the It-only image gives 6.
            Assert.Equal(3u, LanguageCatalog.PreferForOs(LanguageCatalog.DetectFromIsoName("W (Europe) (En,De).iso")));
            Assert.Equal(1u, LanguageCatalog.PreferForOs(LanguageCatalog.DetectFromIsoName("W (Europe) (Fr,En).iso")));
            Assert.Equal(6u, LanguageCatalog.PreferForOs(LanguageCatalog.DetectFromIsoName("W (It).iso")));
        }
        finally
        {
            CultureInfo.CurrentUICulture = previous;
        }
    }

    [Fact]
    public void WarriorsExeIsFoundInASubfolderAndAMissingPortDoesNotThrow()
    {
        string missing = Path.Combine(_project.Root, "nowhere");
        // For a missing folder, FindWarriorsExe returns the direct path instead of throwing.
        Assert.Equal(Path.Combine(missing, "Warriors.exe"), Paths.FindWarriorsExe(missing));

        string nested = Path.Combine(_project.Port, "Warriors-v1", "Warriors.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(nested)!);
        File.WriteAllText(nested, "");
        Assert.Equal(nested, Paths.FindWarriorsExe(_project.Port));
        // A Warriors.exe at the top level wins over the one in a subfolder.
        File.WriteAllText(Path.Combine(_project.Port, "Warriors.exe"), "");
        Assert.Equal(Path.Combine(_project.Port, "Warriors.exe"), Paths.FindWarriorsExe(_project.Port));
    }
}
