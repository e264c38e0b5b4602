/*
 * Runs the launcher's main WPF window. It keeps one LauncherSettings object in step with two sets
 * of controls: the Home quick settings and the Video page, which share option arrays. Change
 * handlers read the controls back into the settings and reconcile the graphics preset. Two flags
 * guard them: _uiReady stays false until the constructor ends, and _mirroring is set whenever code
 * changes controls itself. The Video, Controls and Advanced pages stay locked until the game is
 * installed from a disc image. Save and Play both go through PersistAndApply, which writes the
 * launcher settings, the game's TOML and the language sidecar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using WarriorsLauncher.Models;
using WarriorsLauncher.Services;

namespace WarriorsLauncher;

public partial class MainWindow : Window
{
    /// <summary>
    /// Found once at construction and passed to every EnsureDefaults call and to the extract-tool
    /// lookup.
    /// </summary>
    private readonly string _projectRoot;
    /// <summary>
    /// The single settings instance shared by every handler; the UI writes into it, and it is saved
    /// by PersistAndApply, RefreshGpuDetection, Language_Changed, BrowseIso_Click and
    /// Install_Click.
    /// </summary>
    private LauncherSettings _settings;
    /// <summary>
    /// Token source for the install in progress; a new install cancels the previous token before
    /// replacing it.
    /// </summary>
    private CancellationTokenSource? _installCts;
    /// <summary>
    /// Keyed by the same names as _nav, because ShowPanel compares both dictionaries' keys against
    /// one panel name.
    /// </summary>
    private readonly Dictionary<string, FrameworkElement> _panels;
    private readonly Dictionary<string, Button> _nav;
    /// <summary>
    /// Steps the Home background frames; it runs only while the Home panel is shown.
    /// </summary>
    private readonly DispatcherTimer _titleBgTimer = new();
    /// <summary>
    /// False while the constructor sets up controls, so change events raised by that setup return
    /// early instead of writing half-built UI state into the settings.
    /// </summary>
    private bool _uiReady;
    /// <summary>
    /// Set around code that changes controls itself, so the change handlers neither copy that
    /// change back nor bounce it between the mirrored Home and Video controls.
    /// </summary>
    private bool _mirroring;
    /// <summary>
    /// Placeholder rate until LoadTitleBgClip reads the vault's real frame rate.
    /// </summary>
    private int _titleBgFps = 10;
    private int _titleBgIndex;
    /// <summary>
    /// Empty until RefreshGpuDetection runs on Loaded; while Found is false, ApplyRecommended_Click
    /// falls back to the Balanced preset.
    /// </summary>
    private GpuDetectionResult _gpu = new();
    private BitmapImage[] _titleBgImages = Array.Empty<BitmapImage>();

    public MainWindow()
    {
        InitializeComponent();

        _projectRoot = Paths.FindProjectRoot();
        // Order matters: load the stored settings, fill missing paths from the project root, then
        // overlay whatever the game itself last wrote.
        _settings = LauncherSettings.Load();
        _settings.EnsureDefaults(_projectRoot);
        GameSettingsToml.LoadInto(_settings); // pull ALL in-game changes into the launcher

        _panels = new Dictionary<string, FrameworkElement>
        {
            ["HOME"] = PanelHome,
            ["VIDEO"] = PanelVideo,
            ["CONTROLS"] = PanelControls,
            ["GAME"] = PanelGame,
            ["ADVANCED"] = PanelAdvanced,
            ["ABOUT"] = PanelAbout,
        };

        _nav = new Dictionary<string, Button>
        {
            ["HOME"] = NavHome,
            ["VIDEO"] = NavVideo,
            ["CONTROLS"] = NavControls,
            ["GAME"] = NavGame,
            ["ADVANCED"] = NavAdvanced,
            ["ABOUT"] = NavAbout,
        };

        // The disc image path appears in two places, the Game page and the Home setup dock, and
        // both must show the same value.
        TxtIso.Text = _settings.IsoPath;
        TxtIsoHome.Text = _settings.IsoPath;
        // Combo items must exist before SyncUiFromSettings, because SelectCombo can only select
        // values already present among a box's items.
        FillCombos();
        SyncUiFromSettings();
        // With preferOs false the stored language is kept if the disc image name lists it;
        // otherwise the first detected language is used.
        RescanLanguages(preferOs: false);
        // Localizes every label and then refills and resyncs the combos for the chosen language.
        ApplyChrome();
        RefreshStatus();

        _titleBgTimer.Tick += (_, _) => AdvanceTitleBg();

        // Shows Home first, which loads the background frames and starts the frame timer.
        ShowPanel("HOME");
        // GPU detection waits until the window has loaded; autoApply lets a first run, or a first
        // detected GPU, receive the recommended preset.
        Loaded += (_, _) =>
        {
            if (!FontVault.LoadedOk)
                TxtPlayMsg.Text = "Font pack failed: " + FontVault.Status;
            LoadTitleBgClip();
            ApplySetupGate();
            RefreshGpuDetection(autoApply: true);
        };

        // Set only after every earlier step, so the handlers ignore the control changes those
        // steps raised.
        _uiReady = true;
        ApplySetupGate();
    }

    private void ApplyChrome()
    {
        // Every string comes from the bundle for the stored language id, and UiLocale is derived
        // from that same id so the credits text below matches.
        var t = LauncherText.ForLanguageId(_settings.UserLanguage);
        _settings.UiLocale = LauncherText.CodeForId(_settings.UserLanguage);
        Title = t.WindowTitle;
        TxtVersion.Text = t.Version;
        NavHome.Content = t.NavHome;
        NavVideo.Content = t.NavVideo;
        NavControls.Content = t.NavControls;
        NavGame.Content = t.NavGame;
        NavAdvanced.Content = t.NavAdvanced;
        NavAbout.Content = t.NavAbout;

        LblHomeQuick.Text = t.QuickSettings;
        LblHomeSub.Text = t.HomeSub;
        LblHomeSetup.Text = t.FirstSetup;
        LblHomeSetupSub.Text = t.FirstSetupSub;
        LblHomeIsoPath.Text = t.DiscImage;
        BtnBrowseIsoHome.Content = t.BrowseIso;
        BtnInstallHome.Content = t.Install;
        ChkExtractHome.Content = t.ExtractAlso;
        LblHomeDisplay.Text = t.DisplayMode;
        LblHomeWindow.Text = t.WindowSize;
        LblHomeRender.Text = t.RenderResolution;
        LblHomeFpsCounter.Text = t.FpsCounter;
        LblHomeFps.Text = t.FrameRate;
        LblHomeVSync.Text = t.VSync;
        ChkVSync.Content = t.VSync;

        LblVideoTitle.Text = t.VideoTitle;
        LblVideoSub.Text = t.VideoSub;
        LblPresetSec.Text = t.PresetSec;
        LblVidPreset.Text = t.Preset;
        HintVidPreset.Text = t.HintPreset;
        BtnApplyRecommended.Content = t.BtnUseRecommended;
        // The GPU line is also language-dependent, so it is rebuilt here.
        RefreshGpuLine();
        LblDisplaySec.Text = t.DisplaySec;
        LblRenderSec.Text = t.RenderingSec;
        LblVidDisplayMode.Text = t.DisplayMode;
        LblVidWindow.Text = t.WindowSize;
        LblVidVSync.Text = t.VSync;
        LblVidApi.Text = t.GraphicsApi;
        LblVidRender.Text = t.RenderResolution;
        LblVidUpscaler.Text = t.Upscaler;
        LblVidAniso.Text = t.TextureFiltering;
        LblVidFps.Text = t.FrameRate;
        LblVidFrameGen.Text = t.FrameGeneration;
        LblVidDlss.Text = t.DlssModel;
        LblVidSharp.Text = t.Sharpness;
        ChkCustomTex.Content = t.CustomTex;
        ChkVSyncVideo.Content = t.On;
        HintVidDisplay.Text = t.HintBorderless;
        HintVidWindow.Text = t.HintWindow;
        HintVidVSync.Text = t.HintVSync;
        HintVidApi.Text = t.HintApi;
        HintVidRender.Text = t.HintRender;
        HintVidUpscaler.Text = t.HintUpscaler;
        HintVidAniso.Text = t.HintAniso;
        HintVidFps.Text = t.HintFps;
        HintVidFrameGen.Text = t.HintFrameGen;
        HintVidDlss.Text = t.HintDlss;

        LblControlsTitle.Text = t.ControlsTitle;
        LblControlsSub.Text = t.ControlsSub;
        LblCtrlGeneral.Text = t.General;
        // The section heading reuses the checkbox text, upper-cased with invariant rules rather
        // than the current culture's.
        LblCtrlKb.Text = t.KeyboardMouse.ToUpperInvariant();
        ChkKeyboard.Content = t.KeyboardMouse;
        ChkInvertY.Content = t.InvertY;
        ChkVibration.Content = t.Vibration;
        LblControlsHint.Text = t.ControlsHint;

        LblGameTitle.Text = t.GameTitle;
        LblGameSub.Text = t.GameSub;
        LblLangSec.Text = t.LanguageSec;
        LblLangNote.Text = t.LangNote;
        LblYourGameSec.Text = t.YourGameSec;
        LblIsoPath.Text = t.DiscImage;
        BtnBrowseIso.Content = t.BrowseIso;
        BtnInstall.Content = t.Install;
        BtnOpenAssets.Content = t.OpenGameFolder;
        ChkExtract.Content = t.ExtractAlso;
        LblBinary.Text = t.Binary;
        LblAssets.Text = t.Assets;

        LblAdvTitle.Text = t.AdvTitle;
        LblAdvSub.Text = t.AdvSub;
        LblAdvVulkan.Text = t.AdvVulkan;
        TxtAdvVulkan.Text = t.AdvVulkanBody;
        LblAdvFiles.Text = t.AdvFiles;
        BtnOpenLogs.Content = t.AdvOpenLogs;
        BtnAdvOpenAssets.Content = t.OpenGameFolder;
        BtnOpenPort.Content = t.AdvOpenPort;
        LblAdvUpscaler.Text = t.AdvUpscaler;
        BtnRefreshDll.Content = t.AdvRefreshDll;
        LblAdvInGame.Text = t.AdvInGame;
        TxtAdvInGame.Text = t.AdvInGameBody;

        LblAboutTitle.Text = t.AboutTitle;
        LblAboutHow.Text = t.AboutHow;
        LblAboutBody.Text = t.AboutBody;
        LblAboutCredits.Text = t.AboutCredits;
        // Looks up the credits body by the locale code just set from the language id.
        TxtAboutCredits.Text = CreditsVault.BodyFor(_settings.UiLocale);
        LblAboutLegal.Text = t.AboutLegal;
        TxtAboutLegal.Text = t.AboutLegalBody;

        BtnPlay.Content = t.BtnPlay;
        BtnSave.Content = t.Save;

        // Rebuild combo labels for the active language.
        FillCombos();
        // FillCombos has just swapped in new ComboOpt instances, which drops the old selections,
        // so the selections are reapplied from the settings.
        SyncUiFromSettings();
        ApplySetupGate();
    }

    private bool IsSetupComplete()
    {
        // Calls EnsureDefaults first so the install check sees filled-in paths; as a side effect
        // it can change the settings.
        _settings.EnsureDefaults(_projectRoot);
        return GameProcess.IsGameInstalled(_settings);
    }

    /// <summary>
    /// While setup is incomplete, Home shows the setup dock instead of quick settings, and the
    /// Video, Controls and Advanced pages plus Save are disabled and dimmed. Game and About stay
    /// usable so a disc image can still be picked.
    /// </summary>
    private void ApplySetupGate()
    {
        var done = IsSetupComplete();
        HomeSetupDock.Visibility = done ? Visibility.Collapsed : Visibility.Visible;
        HomeQuickDock.Visibility = done ? Visibility.Visible : Visibility.Collapsed;
        NavVideo.IsEnabled = NavControls.IsEnabled = NavAdvanced.IsEnabled = done;
        NavVideo.Opacity = NavControls.Opacity = NavAdvanced.Opacity = done ? 1.0 : 0.35;
        PanelVideo.IsEnabled = PanelControls.IsEnabled = PanelAdvanced.IsEnabled = done;
        BtnSave.IsEnabled = done;
        BtnSave.Opacity = done ? 1.0 : 0.45;
        // If a locked page is on screen when setup turns out incomplete, the user is moved back to
        // Home.
        if (!done)
        {
            // Keep user on Home until setup is complete.
            if (_panels["VIDEO"].Visibility == Visibility.Visible ||
                _panels["CONTROLS"].Visibility == Visibility.Visible ||
                _panels["ADVANCED"].Visibility == Visibility.Visible)
                ShowPanel("HOME");
        }
    }

    /// <summary>
    /// Each option pairs a localized label with the exact string stored in the settings. The Home
    /// and Video combos share the same arrays, so their values always match.
    /// </summary>
    private void FillCombos()
    {
        var t = LauncherText.ForLanguageId(_settings.UserLanguage);

        // Direct3D 12 is the only graphics API offered.
        var apiGpu = new[]
        {
            new ComboOpt(t.OptD3d12, "d3d12"),
        };
        var display = new[]
        {
            new ComboOpt(t.OptBorderless, "borderless"),
            new ComboOpt(t.OptFullscreen, "fullscreen"),
            new ComboOpt(t.OptWindowed, "windowed"),
        };
        // "0x0" stands for the desktop size; ReadUiIntoSettings splits it into a width of 0 and a
        // height of 0.
        var res = new[]
        {
            new ComboOpt(t.OptDesktop, "0x0"),
            new ComboOpt("1280 × 720", "1280x720"),
            new ComboOpt("1600 × 900", "1600x900"),
            new ComboOpt("1920 × 1080", "1920x1080"),
            new ComboOpt("2560 × 1440", "2560x1440"),
            new ComboOpt("3840 × 2160", "3840x2160"),
        };
        // Besides literal caps, "1" means match the monitor refresh and "0" means unlimited;
        // neither exceeds 240, so the clamp to 50 elsewhere leaves both alone.
        var fps = new[]
        {
            new ComboOpt("25", "25"),
            new ComboOpt("30", "30"),
            new ComboOpt("50 (PAL)", "50"),
            new ComboOpt("60", "60"),
            new ComboOpt("120", "120"),
            new ComboOpt("144", "144"),
            new ComboOpt("165", "165"),
            new ComboOpt("240", "240"),
            new ComboOpt(t.OptMonitorRefresh, "1"),
            new ComboOpt(t.OptUnlimited, "0"),
        };
        // "100" comes first under the match-window label; some percentages carry upscaler quality
        // names in their labels.
        var renderPct = new[]
        {
            new ComboOpt(t.OptMatchWindow, "100"),
            new ComboOpt("33%", "33"),
            new ComboOpt("50%", "50"),
            new ComboOpt("59% (" + t.OptBalanced + ")", "59"),
            new ComboOpt("67% (" + t.OptQuality + ")", "67"),
            new ComboOpt("75%", "75"),
            new ComboOpt("77% (" + t.OptUltraQuality + ")", "77"),
            new ComboOpt("125%", "125"),
            new ComboOpt("150%", "150"),
            new ComboOpt("200%", "200"),
        };

        CmbApi.ItemsSource = apiGpu;
        CmbDisplayMode.ItemsSource = display;
        CmbDisplayModeVideo.ItemsSource = display;
        CmbResolution.ItemsSource = res;
        CmbResolutionVideo.ItemsSource = res;
        CmbFps.ItemsSource = fps;
        CmbFpsVideo.ItemsSource = fps;
        CmbRenderScale.ItemsSource = renderPct;
        CmbRenderScaleVideo.ItemsSource = renderPct;
        CmbPerfOverlay.ItemsSource = new[] { new ComboOpt(t.Off, "0"), new ComboOpt(t.On, "1") };
        CmbUpscaler.ItemsSource = new[]
        {
            new ComboOpt(t.Off, "off"),
            new ComboOpt(t.OptFsr, "fsr"),
            new ComboOpt(t.OptDlss, "dlss"),
            new ComboOpt(t.OptXess, "xess"),
        };
        CmbUpscaleQuality.ItemsSource = new[]
        {
            new ComboOpt(t.OptNativeAa, "native"),
            new ComboOpt(t.OptUltraQuality, "ultra_quality"),
            new ComboOpt(t.OptQuality, "quality"),
            new ComboOpt(t.OptBalanced, "balanced"),
            new ComboOpt(t.OptPerformance, "performance"),
            new ComboOpt(t.OptUltraPerf, "ultra_performance"),
        };
        CmbFrameGen.ItemsSource = new[]
        {
            new ComboOpt(t.Off, "off"),
            new ComboOpt(t.OptFsrFg, "fsr"),
            new ComboOpt(t.OptDlssFg, "dlss"),
        };
        CmbDlssPreset.ItemsSource = new[]
        {
            new ComboOpt(t.OptDefault, "default"),
            new ComboOpt("DLSS 2x (RTX 40/50)", "dlss2"),
            new ComboOpt("DLSS 3x (RTX 50)", "dlss3"),
            new ComboOpt("DLSS 4x (RTX 50)", "dlss4"),
        };
        CmbAniso.ItemsSource = new[]
        {
            new ComboOpt(t.OptAnisoOff, "0"),
            new ComboOpt("2×", "2"),
            new ComboOpt("4×", "4"),
            new ComboOpt("8×", "8"),
            new ComboOpt("16×", "16"),
        };
        CmbAudioResampler.ItemsSource = new[]
        {
            new ComboOpt("Linear (baseline)", "linear"),
            new ComboOpt("HQ (Hermite)", "hq"),
        };
        CmbGraphicsPreset.ItemsSource = new[]
        {
            new ComboOpt(t.OptPerformance, "performance"),
            new ComboOpt(t.OptBalanced, "balanced"),
            new ComboOpt(t.OptQuality, "quality"),
            new ComboOpt(t.OptCustom, "custom"),
        };
    }

    /// <summary>
    /// ToString returns the label so the combo box displays it, while SelectCombo and
    /// ReadUiIntoSettings work only with Value.
    /// </summary>
    private sealed record ComboOpt(string Label, string Value)
    {
        public override string ToString() => Label;
    }

    private void SyncUiFromSettings()
    {
        // Everything between this and the reset below changes controls on the code's behalf, so
        // the change handlers skip it.
        _mirroring = true;
        // The API setting is overwritten with d3d12 whatever was loaded, and its combo is locked.
        _settings.GraphicsApi = "d3d12";
        SelectCombo(CmbApi, "d3d12");
        CmbApi.IsEnabled = false;
        SelectCombo(CmbDisplayMode, _settings.DisplayMode);
        SelectCombo(CmbDisplayModeVideo, _settings.DisplayMode);
        // Uses a "WxH" key. A size not in the list falls back to the first item, Desktop, and a
        // later ReadUiIntoSettings would then store 0x0.
        SelectCombo(CmbResolution, $"{_settings.Width}x{_settings.Height}");
        SelectCombo(CmbResolutionVideo, $"{_settings.Width}x{_settings.Height}");
        // A cap above 240 is reset to 50, so 300 becomes 50 while 0, 1 and 144 are kept.
        if (_settings.FpsCap > 240 && _settings.FpsCap != 1)
            _settings.FpsCap = 50;
        SelectCombo(CmbFps, _settings.FpsCap.ToString());
        SelectCombo(CmbFpsVideo, _settings.FpsCap.ToString());
        SelectCombo(CmbRenderScale, _settings.RenderPercent.ToString());
        SelectCombo(CmbRenderScaleVideo, _settings.RenderPercent.ToString());
        SelectCombo(CmbPerfOverlay, _settings.PerfOverlay.ToString());
        SelectCombo(CmbUpscaler, _settings.Upscaler);
        SelectCombo(CmbUpscaleQuality, _settings.UpscaleQuality);
        SelectCombo(CmbFrameGen, _settings.FrameGeneration);
        SelectCombo(CmbDlssPreset, _settings.DlssPreset);
        SelectCombo(CmbAniso, _settings.Anisotropic.ToString());
        // The numeric labels are set here as well, because the slider handlers may skip them.
        SldSharpness.Value = _settings.Sharpness;
        TxtSharpnessVal.Text = _settings.Sharpness.ToString();
        ChkFilmic.IsChecked = _settings.Filmic;
        SldFilmicStrength.Value = _settings.FilmicStrength;
        TxtFilmicStrVal.Text = _settings.FilmicStrength.ToString();
        SldFilmicVignette.Value = _settings.FilmicVignette;
        TxtFilmicVigVal.Text = _settings.FilmicVignette.ToString();
        SldFilmicGrain.Value = _settings.FilmicGrain;
        TxtFilmicGrainVal.Text = _settings.FilmicGrain.ToString();
        ChkSceneGlow.IsChecked = _settings.SceneGlow;
        SldSceneGlow.Value = _settings.SceneGlowStrength;
        TxtGlowVal.Text = _settings.SceneGlowStrength.ToString();
        // A blank resampler setting shows as linear.
        SelectCombo(CmbAudioResampler, string.IsNullOrWhiteSpace(_settings.AudioResampler) ? "linear" : _settings.AudioResampler);
        // A blank preset counts as custom. A key TryParsePreset rejects is replaced by the preset
        // that the current values match, according to DetectCurrent.
        var presetKey = string.IsNullOrWhiteSpace(_settings.GraphicsPreset) ? "custom" : _settings.GraphicsPreset;
        if (!GpuDetectionResult.TryParsePreset(presetKey, out _))
            presetKey = GpuDetectionResult.PresetKey(GraphicsPresets.DetectCurrent(_settings));
        SelectCombo(CmbGraphicsPreset, presetKey);
        ChkPipelineCache.IsChecked = _settings.PipelineCache;
        ChkGpuSkinning.IsChecked = _settings.GpuSkinning;
        ChkVSync.IsChecked = _settings.VSync;
        ChkVSyncVideo.IsChecked = _settings.VSync;
        ChkCustomTex.IsChecked = _settings.CustomTextures;
        ChkKeyboard.IsChecked = _settings.KeyboardControls;
        ChkInvertY.IsChecked = _settings.InvertCameraY;
        ChkVibration.IsChecked = _settings.Vibration;
        // Cleared before the hint and the Advanced status refresh, which only read state.
        _mirroring = false;
        UpdateRenderHint();
        RefreshAdvancedStatus();
    }

    /// <summary>
    /// Selects the first item whose Value equals the given string, ignoring case. If none matches
    /// it selects index 0, and an empty box is left alone. The foreach casts every item to
    /// ComboOpt, so the box must hold only ComboOpt items.
    /// </summary>
    private static void SelectCombo(ComboBox box, string value)
    {
        foreach (ComboOpt item in box.Items)
        {
            if (string.Equals(item.Value, value, StringComparison.OrdinalIgnoreCase))
            {
                box.SelectedItem = item;
                return;
            }
        }
        if (box.Items.Count > 0)
            box.SelectedIndex = 0;
    }

    /// <summary>
    /// Reads the Home combos only; the Video page's combos reach the settings by first being
    /// mirrored into the Home ones.
    /// </summary>
    private void ReadUiIntoSettings()
    {
        _settings.GraphicsApi = "d3d12";
        if (CmbDisplayMode.SelectedItem is ComboOpt dm)
            _settings.DisplayMode = dm.Value;
        if (CmbResolution.SelectedItem is ComboOpt r)
        {
            // Splits on either 'x' or '×', so "1920x1080" gives 1920 and 1080. If either part
            // fails to parse, the stored size is left unchanged.
            var parts = r.Value.Split('x', '×');
            if (parts.Length == 2 &&
                uint.TryParse(parts[0].Trim(), out var w) &&
                uint.TryParse(parts[1].Trim(), out var h))
            {
                _settings.Width = w;
                _settings.Height = h;
            }
        }

        if (CmbFps.SelectedItem is ComboOpt f && uint.TryParse(f.Value, out var cap))
            _settings.FpsCap = cap > 240 && cap != 1 ? 50u : cap;
        if (CmbRenderScale.SelectedItem is ComboOpt rs && uint.TryParse(rs.Value, out var pct))
            _settings.RenderPercent = pct;
        if (CmbPerfOverlay.SelectedItem is ComboOpt po && uint.TryParse(po.Value, out var perf))
            _settings.PerfOverlay = perf;
        if (CmbUpscaler.SelectedItem is ComboOpt up)
            _settings.Upscaler = up.Value;
        if (CmbUpscaleQuality.SelectedItem is ComboOpt uq)
            _settings.UpscaleQuality = uq.Value;
        if (CmbFrameGen.SelectedItem is ComboOpt fg)
            _settings.FrameGeneration = fg.Value;
        if (CmbDlssPreset.SelectedItem is ComboOpt dp)
            _settings.DlssPreset = dp.Value;
        if (CmbAniso.SelectedItem is ComboOpt an && uint.TryParse(an.Value, out var aniso))
            _settings.Anisotropic = aniso;
        // Slider values are clamped to 0–100 and then truncated to uint, so 37.8 becomes 37.
        _settings.Sharpness = (uint)Math.Clamp(SldSharpness.Value, 0, 100);
        _settings.Filmic = ChkFilmic.IsChecked == true;
        _settings.FilmicStrength = (uint)Math.Clamp(SldFilmicStrength.Value, 0, 100);
        _settings.FilmicVignette = (uint)Math.Clamp(SldFilmicVignette.Value, 0, 100);
        _settings.FilmicGrain = (uint)Math.Clamp(SldFilmicGrain.Value, 0, 100);
        _settings.SceneGlow = ChkSceneGlow.IsChecked == true;
        _settings.SceneGlowStrength = (uint)Math.Clamp(SldSceneGlow.Value, 0, 100);
        if (CmbAudioResampler.SelectedItem is ComboOpt ar)
            _settings.AudioResampler = ar.Value;
        if (CmbGraphicsPreset.SelectedItem is ComboOpt gp)
            _settings.GraphicsPreset = gp.Value;
        _settings.PipelineCache = ChkPipelineCache.IsChecked == true;
        _settings.GpuSkinning = ChkGpuSkinning.IsChecked == true;
        // VSync comes from the Home checkbox; the Video checkbox is copied into it by
        // MirrorVSync_Changed.
        _settings.VSync = ChkVSync.IsChecked == true;
        _settings.CustomTextures = ChkCustomTex.IsChecked == true;
        _settings.KeyboardControls = ChkKeyboard.IsChecked == true;
        _settings.InvertCameraY = ChkInvertY.IsChecked == true;
        _settings.Vibration = ChkVibration.IsChecked == true;
        // Manual edits switch the preset combo to Custom when values diverge.
        if (_settings.GraphicsPreset != "custom")
        {
            // If the stored preset is "quality" but the values now match Balanced, or match no
            // preset at all, the preset becomes "custom".
            var kind = GraphicsPresets.DetectCurrent(_settings);
            if (kind == GraphicsPresetKind.Custom ||
                !string.Equals(GpuDetectionResult.PresetKey(kind), _settings.GraphicsPreset, StringComparison.OrdinalIgnoreCase))
                _settings.GraphicsPreset = "custom";
        }

        UpdateRenderHint();
    }

    private void UpdateRenderHint()
    {
        // The note for each upscaler is fixed English text; any value other than fsr, dlss or xess
        // (compared in lower case) reads as off.
        var upscaleNote = _settings.Upscaler.ToLowerInvariant() switch
        {
            "fsr" => "Host: FSR 1.0 spatial (built-in). Vendor FidelityFX DLLs detected separately in Advanced.",
            "dlss" => "DLSS needs Streamline in the host — not wired yet; falls back to FSR 1.0.",
            "xess" => "XeSS needs host wiring — falls back to FSR 1.0 for now.",
            _ => "Upscaler off.",
        };
        // Any frame generation value other than "off" or the empty string adds the note.
        var fgNote = _settings.FrameGeneration is not "off" and not ""
            ? " Frame generation not available in this host yet." : "";
        // Appends the raw settings values after the note, so the hint always shows what will be
        // written.
        TxtRenderHint.Text =
            $"{upscaleNote}{fgNote}  " +
            $"upscaler={_settings.Upscaler} quality={_settings.UpscaleQuality} " +
            $"fsr={_settings.Fsr} render_percent={_settings.RenderPercent}";
    }

    private void Settings_Changed(object sender, RoutedEventArgs e)
    {
        // Shared by the controls that need no special handling: it stores their values and then
        // brings the preset combo in line with them.
        if (!_uiReady || _mirroring) return;
        ReadUiIntoSettings();
        RefreshPresetComboFromSettings();
    }

    private void GraphicsPreset_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        if (CmbGraphicsPreset.SelectedItem is not ComboOpt preset) return;
        // Choosing Custom, or an unrecognized value, only marks the preset as custom and leaves
        // every other setting as it is.
        if (!GpuDetectionResult.TryParsePreset(preset.Value, out var kind) || kind == GraphicsPresetKind.Custom)
        {
            _settings.GraphicsPreset = "custom";
            return;
        }

        // Apply overwrites the preset's settings, and SyncUiFromSettings pushes them to the
        // controls while _mirroring is set, so this handler does not run again.
        GraphicsPresets.Apply(_settings, kind);
        SyncUiFromSettings();
    }

    private void ApplyRecommended_Click(object sender, RoutedEventArgs e)
    {
        if (!_uiReady) return;
        // Uses the detected recommendation, or Balanced when no GPU was found.
        var kind = _gpu.Found ? _gpu.Recommended : GraphicsPresetKind.Balanced;
        GraphicsPresets.Apply(_settings, kind);
        // Marking the preset as auto-applied stops later startup detection from overriding this
        // choice, except for the first-detection case in RefreshGpuDetection.
        _settings.GpuPresetAutoApplied = true;
        GraphicsPresets.StoreDetection(_settings, _gpu);
        SyncUiFromSettings();
        RefreshGpuLine();
    }

    private void RefreshGpuDetection(bool autoApply)
    {
        // A detection failure is treated as no GPU found.
        try { _gpu = GpuDetect.Detect(); }
        catch { _gpu = new GpuDetectionResult(); }

        // The previous GPU id and tier-table version are captured before StoreDetection overwrites
        // them, so a change can be detected afterwards.
        var prevId = _settings.GpuId ?? "";
        var prevTable = _settings.GpuTierTableVersion;
        GraphicsPresets.StoreDetection(_settings, _gpu);

        var gpuChanged =
            !string.Equals(prevId, _settings.GpuId ?? "", StringComparison.OrdinalIgnoreCase) ||
            prevTable != _gpu.TableVersion;

        // Auto-apply is considered when no preset was ever auto-applied, or when a GPU now differs
        // from the stored one and no GPU id was stored before.
        if (autoApply &&
            (!_settings.GpuPresetAutoApplied ||
             (gpuChanged && string.IsNullOrWhiteSpace(prevId))))
        {
            // In the second case the preset is applied only when the stored preset is custom or
            // empty; on the very first run it is always applied.
            var shipped = !_settings.GpuPresetAutoApplied || _settings.GraphicsPreset is "custom" or "";
            if (shipped)
            {
                GraphicsPresets.Apply(_settings, _gpu.Recommended);
                _settings.GpuPresetAutoApplied = true;
                SyncUiFromSettings();
            }
        }

        RefreshGpuLine();
        // Any save failure is swallowed, so detection never blocks startup.
        try { _settings.Save(); }
        catch { /* ignore */ }
    }

    private void RefreshGpuLine()
    {
        var t = LauncherText.ForLanguageId(_settings.UserLanguage);
        // Without a found GPU and a display name, the unknown line is shown.
        if (!_gpu.Found || string.IsNullOrWhiteSpace(_gpu.DisplayName))
        {
            TxtGpuDetect.Text = t.GpuLineUnknown;
            return;
        }

        // VRAM is added in parentheses only when it is positive, for example " (8192 MB)".
        var vram = _gpu.VramMb > 0 ? $" ({_gpu.VramMb} MB)" : "";
        var recLabel = PresetLabel(t, _gpu.Recommended);
        // The name, the VRAM suffix, the upper-cased tier key and the recommended preset label
        // fill t.GpuLine's format placeholders in that order.
        TxtGpuDetect.Text = string.Format(t.GpuLine, _gpu.DisplayName, vram, _gpu.TierKey.ToUpperInvariant(), recLabel);
    }

    /// <summary>
    /// A stored "custom" preset always stays custom. Any other preset is replaced by the preset the
    /// current values match, which may itself be custom. The combo update runs with _mirroring set,
    /// so GraphicsPreset_Changed does not apply a preset.
    /// </summary>
    private void RefreshPresetComboFromSettings()
    {
        _mirroring = true;
        var key = GpuDetectionResult.PresetKey(GraphicsPresets.DetectCurrent(_settings));
        if (_settings.GraphicsPreset == "custom")
            key = "custom";
        else
            _settings.GraphicsPreset = key;
        SelectCombo(CmbGraphicsPreset, key);
        _mirroring = false;
    }

    /// <summary>
    /// Balanced, and any kind not listed, gets the Balanced label.
    /// </summary>
    private static string PresetLabel(LauncherText.Bundle t, GraphicsPresetKind kind) => kind switch
    {
        GraphicsPresetKind.Performance => t.OptPerformance,
        GraphicsPresetKind.Quality => t.OptQuality,
        GraphicsPresetKind.Custom => t.OptCustom,
        _ => t.OptBalanced,
    };

    /// <summary>
    /// Copies the Video page choice into the Home combo while _mirroring is set, then reads the
    /// Home combos into the settings. The same pattern repeats for resolution, frame rate, render
    /// scale and VSync below.
    /// </summary>
    private void MirrorDisplay_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        if (CmbDisplayModeVideo.SelectedItem is ComboOpt opt)
        {
            _mirroring = true;
            SelectCombo(CmbDisplayMode, opt.Value);
            _mirroring = false;
            ReadUiIntoSettings();
        }
    }

    private void MirrorRes_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        if (CmbResolutionVideo.SelectedItem is ComboOpt opt)
        {
            _mirroring = true;
            SelectCombo(CmbResolution, opt.Value);
            _mirroring = false;
            ReadUiIntoSettings();
        }
    }

    private void MirrorFps_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        if (CmbFpsVideo.SelectedItem is ComboOpt opt)
        {
            _mirroring = true;
            SelectCombo(CmbFps, opt.Value);
            _mirroring = false;
            ReadUiIntoSettings();
        }
    }

    private void MirrorRender_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        if (CmbRenderScaleVideo.SelectedItem is ComboOpt opt)
        {
            _mirroring = true;
            SelectCombo(CmbRenderScale, opt.Value);
            _mirroring = false;
            ReadUiIntoSettings();
        }
    }

    private void MirrorVSync_Changed(object sender, RoutedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        _mirroring = true;
        ChkVSync.IsChecked = ChkVSyncVideo.IsChecked;
        _mirroring = false;
        ReadUiIntoSettings();
    }

    private void Upscaler_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (!_uiReady || _mirroring) return;
        // The previous upscaler and quality are captured before the read, so a real change can be
        // told apart from a repeated selection.
        var prevUp = _settings.Upscaler;
        var prevQ = _settings.UpscaleQuality;
        ReadUiIntoSettings();

        // When user picks FSR/DLSS/quality, drop render % to suggested internal scale (unless off/native).
        if (!string.Equals(prevUp, _settings.Upscaler, StringComparison.OrdinalIgnoreCase) ||
            !string.Equals(prevQ, _settings.UpscaleQuality, StringComparison.OrdinalIgnoreCase))
        {
            // With an upscaler on and a quality other than native, render % becomes the suggested
            // internal scale; otherwise it goes back to 100. This happens only on a change, so a
            // render % picked by hand survives later unrelated edits.
            if (_settings.Upscaler != "off" && _settings.UpscaleQuality != "native")
            {
                var suggested = LauncherSettings.SuggestedRenderPercent(_settings.UpscaleQuality);
                _settings.RenderPercent = suggested;
                _mirroring = true;
                // If the suggested value has no matching combo item, the combos show their first
                // entry while the settings keep the suggested number.
                SelectCombo(CmbRenderScale, suggested.ToString());
                SelectCombo(CmbRenderScaleVideo, suggested.ToString());
                _mirroring = false;
            }
            else
            {
                _settings.RenderPercent = 100;
                _mirroring = true;
                SelectCombo(CmbRenderScale, "100");
                SelectCombo(CmbRenderScaleVideo, "100");
                _mirroring = false;
            }
        }

        UpdateRenderHint();
    }

    private void Sharpness_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The null check is needed because a slider's value-changed event can fire while the XAML
        // is still loading, before the text block field is set. The label is updated even when
        // _uiReady is false.
        if (TxtSharpnessVal is not null) TxtSharpnessVal.Text = ((int)e.NewValue).ToString();
        if (!_uiReady) return;
        _settings.Sharpness = (uint)Math.Clamp(e.NewValue, 0, 100);
        UpdateRenderHint();
    }

    /// <summary>
    /// One handler serves four sliders and uses the sender to pick the numeric label to update.
    /// </summary>
    private void FilmicSlider_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (sender == SldFilmicStrength && TxtFilmicStrVal is not null)
            TxtFilmicStrVal.Text = ((int)e.NewValue).ToString();
        else if (sender == SldFilmicVignette && TxtFilmicVigVal is not null)
            TxtFilmicVigVal.Text = ((int)e.NewValue).ToString();
        else if (sender == SldFilmicGrain && TxtFilmicGrainVal is not null)
            TxtFilmicGrainVal.Text = ((int)e.NewValue).ToString();
        else if (sender == SldSceneGlow && TxtGlowVal is not null)
            TxtGlowVal.Text = ((int)e.NewValue).ToString();
        if (!_uiReady || _mirroring) return;
        ReadUiIntoSettings();
    }

    private void ShowPanel(string name)
    {
        // Exactly one panel is visible, and its nav button gets the "active" tag while the others
        // are cleared.
        foreach (var kv in _panels)
            kv.Value.Visibility = kv.Key == name ? Visibility.Visible : Visibility.Collapsed;
        foreach (var kv in _nav)
            kv.Value.Tag = kv.Key == name ? "active" : null;

        // Start title FMV loop when entering Home; stop elsewhere to save CPU.
        if (name == "HOME")
        {
            // Entering Home reloads the frames, so the clip restarts from its first frame.
            LoadTitleBgClip();
            _titleBgTimer.Start();
        }
        else
        {
            _titleBgTimer.Stop();
        }

        // The upscaler DLL status is refreshed each time the Advanced page opens.
        if (name == "ADVANCED")
            RefreshAdvancedStatus();
    }

    /// <summary>Loads the background frames and frame rate and shows the first frame.</summary>
    private void LoadTitleBgClip()
    {
        _titleBgIndex = 0;
        _titleBgImages = TitleBgVault.Frames.ToArray();
        _titleBgFps = TitleBgVault.Fps;
        // For example, 10 fps gives 100 ms per frame; a rate of 0 or below is treated as 1 fps,
        // which gives 1000 ms.
        _titleBgTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(1, _titleBgFps));
        // With no frames the image is cleared; the timer may still tick, but AdvanceTitleBg
        // returns early.
        if (_titleBgImages.Length == 0)
        {
            ImgHomeBg.Source = null;
            return;
        }
        ImgHomeBg.Source = _titleBgImages[0];
    }

    private void AdvanceTitleBg()
    {
        if (_titleBgImages.Length == 0) return;
        // Wraps around, so with three frames the index runs 0, 1, 2, 0.
        _titleBgIndex = (_titleBgIndex + 1) % _titleBgImages.Length;
        ImgHomeBg.Source = _titleBgImages[_titleBgIndex];
    }

    private void Nav_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn)
            return;
        // Buttons are matched by reference, and any unrecognized button leads to Home.
        var name = "HOME";
        if (ReferenceEquals(btn, NavVideo)) name = "VIDEO";
        else if (ReferenceEquals(btn, NavControls)) name = "CONTROLS";
        else if (ReferenceEquals(btn, NavGame)) name = "GAME";
        else if (ReferenceEquals(btn, NavAdvanced)) name = "ADVANCED";
        else if (ReferenceEquals(btn, NavAbout)) name = "ABOUT";

        // The pattern binds to name, so only the three locked pages are redirected to Home while
        // setup is incomplete.
        if (!IsSetupComplete() && name is "VIDEO" or "CONTROLS" or "ADVANCED")
            name = "HOME";
        ShowPanel(name);
    }

    private void RefreshAdvanced_Click(object sender, RoutedEventArgs e) => RefreshAdvancedStatus();

    private void RefreshAdvancedStatus()
    {
        // EnsureDefaults fills PortRoot before it is used.
        _settings.EnsureDefaults(_projectRoot);
        TxtUpscalerStatus.Text = UpscalerStatus.Describe(_settings.PortRoot);
    }

    private void SyncIsoFields(string path)
    {
        TxtIso.Text = path;
        TxtIsoHome.Text = path;
    }

    private void SetInstallUi(double fraction, string text)
    {
        // The Game page and the Home setup dock each have a progress bar and a detail line, and
        // both show the same values.
        BarInstall.Value = fraction;
        BarInstallHome.Value = fraction;
        TxtInstallDetail.Text = text;
        TxtInstallDetailHome.Text = text;
    }

    private void RefreshStatus()
    {
        _settings.EnsureDefaults(_projectRoot);
        var exe = Paths.FindWarriorsExe(_settings.PortRoot);
        // The executable is looked up under the port root; a missing file shows a placeholder
        // instead of a path.
        TxtExe.Text = File.Exists(exe) ? exe : "(Warriors.exe missing)";
        TxtAssets.Text = _settings.AssetsRoot;
        StatusInstall.Text = GameProcess.DescribeInstall(_settings);
        var t = LauncherText.ForLanguageId(_settings.UserLanguage);
        var lang = LanguageCatalog.ById(_settings.UserLanguage);
        StatusLang.Text = lang is null
            ? $"{t.StatusLanguage} id {_settings.UserLanguage}"
            : t.StatusLanguage + ": " + lang.DisplayName;
        var installed = GameProcess.IsGameInstalled(_settings);
        // Play is enabled only when both the executable and the installed game are present. The
        // ready text checks the executable first, then the installation.
        var canPlay = File.Exists(exe) && installed;
        BtnPlay.IsEnabled = canPlay;
        BtnPlay.Opacity = canPlay ? 1.0 : 0.45;
        if (!File.Exists(exe))
            TxtReady.Text = t.ReadyMissing;
        else if (!installed)
            TxtReady.Text = t.ReadyNeedSetup;
        else
            TxtReady.Text = t.Ready;
        TxtReady.Foreground = canPlay ? (Brush)FindResource("Bone") : (Brush)FindResource("Mute");
        // The setup gate is reapplied here, so any status refresh also updates which pages are
        // locked.
        ApplySetupGate();
    }

    private void RescanLanguages(bool preferOs)
    {
        // The list of languages comes from the disc image name.
        var detected = LanguageCatalog.DetectFromIsoName(_settings.IsoPath);
        var pick = preferOs
            ? LanguageCatalog.PreferForOs(detected)
            : _settings.UserLanguage;
        // A preferred id that is not among the detected languages falls back to the first one
        // detected.
        if (detected.All(l => l.Id != pick))
            pick = detected[0].Id;

        // The handler is detached while the list and its selection are replaced, so
        // Language_Changed does not save settings or relocalize the window during a rescan.
        CmbLanguage.SelectionChanged -= Language_Changed;
        CmbLanguage.ItemsSource = detected;
        CmbLanguage.SelectedItem = detected.FirstOrDefault(l => l.Id == pick) ?? detected.FirstOrDefault();
        CmbLanguage.SelectionChanged += Language_Changed;

        if (CmbLanguage.SelectedItem is DetectedLanguage lang)
        {
            // The chosen language is written to the settings, but only RefreshStatus follows, not
            // ApplyChrome.
            _settings.UserLanguage = lang.Id;
            _settings.UiLocale = LauncherText.CodeForId(lang.Id);
            var t = LauncherText.ForLanguageId(lang.Id);
            TxtLangHint.Text = string.Format(
                t.LangHint,
                lang.Id,
                lang.DisplayName,
                string.Join(", ", detected.Select(l => l.DisplayName)));
        }

        RefreshStatus();
    }

    private void Language_Changed(object sender, SelectionChangedEventArgs e)
    {
        // In order: save the choice, write it for the game, relocalize the window, then show the
        // confirmation in the new language.
        if (!_uiReady) return;
        if (CmbLanguage.SelectedItem is not DetectedLanguage lang) return;
        _settings.UserLanguage = lang.Id;
        _settings.UiLocale = LauncherText.CodeForId(lang.Id);
        _settings.Save();
        GameProcess.WriteLanguageSidecar(_settings);
        GameSettingsToml.ApplyFromLauncher(_settings);
        ApplyChrome();
        var t = LauncherText.ForLanguageId(lang.Id);
        TxtLangHint.Text = string.Format(t.LangApplied, lang.Id, lang.DisplayName);
        RefreshStatus();
    }

    private void RescanLang_Click(object sender, RoutedEventArgs e) => RescanLanguages(preferOs: false);

    private void BrowseIso_Click(object sender, RoutedEventArgs e)
    {
        var t = LauncherText.ForLanguageId(_settings.UserLanguage);
        var dlg = new OpenFileDialog
        {
            Filter = "Xbox disc image (*.iso)|*.iso|All files (*.*)|*.*",
            Title = t.IsoBrowseTitle,
        };
        // The dialog opens in the current image's folder only when that file still exists.
        if (!string.IsNullOrWhiteSpace(_settings.IsoPath) && File.Exists(_settings.IsoPath))
            dlg.InitialDirectory = Path.GetDirectoryName(_settings.IsoPath);
        // Cancelling the dialog leaves the path and settings unchanged.
        if (dlg.ShowDialog() != true) return;
        SyncIsoFields(dlg.FileName);
        _settings.IsoPath = dlg.FileName;
        _settings.Save();
        // A new disc image prefers the OS language among those detected.
        RescanLanguages(preferOs: true);
    }

    private async void Install_Click(object sender, RoutedEventArgs e)
    {
        // The Home setup box wins; the Game page box is used only when the Home box is blank.
        var iso = TxtIsoHome.Text.Trim();
        if (string.IsNullOrWhiteSpace(iso))
            iso = TxtIso.Text.Trim();
        if (!File.Exists(iso))
        {
            SetInstallUi(0, "Pick a valid .iso first.");
            return;
        }

        SyncIsoFields(iso);
        _settings.IsoPath = iso;
        _settings.EnsureDefaults(_projectRoot);

        // Cancels the token of any earlier install before starting a new one.
        _installCts?.Cancel();
        _installCts = new CancellationTokenSource();
        // Both install buttons stay disabled until the finally block runs, whether the install
        // succeeds or fails.
        BtnInstall.IsEnabled = false;
        BtnInstallHome.IsEnabled = false;
        SetInstallUi(0, "Starting…");

        // Extraction is requested if either page's checkbox is ticked.
        var extract = ChkExtractHome.IsChecked == true || ChkExtract.IsChecked == true;
        // Progress is created on the UI thread, so each report runs there and may update controls.
        // A negative fraction is shown as 0.
        var progress = new Progress<IsoInstallProgress>(p =>
        {
            var line = string.IsNullOrWhiteSpace(p.Detail)
                ? p.Phase
                : $"{p.Phase}: {p.Detail}";
            SetInstallUi(p.Fraction < 0 ? 0 : p.Fraction, line);
        });

        try
        {
            var installer = new IsoInstaller();
            await installer.InstallIsoIntoAssetsAsync(
                iso,
                _settings.AssetsRoot,
                extract,
                Paths.FindExtractXiso(_projectRoot),
                progress,
                _installCts.Token);
            // After success the image path is saved and the languages are rescanned, because the
            // detected list depends on the disc image name.
            _settings.Save();
            RescanLanguages(preferOs: false);
            RefreshStatus();
            SetInstallUi(
                1,
                "Done. Press PLAY — first launch compiles the game DLL.");
            ShowPanel("HOME");
            ApplySetupGate();
        }
        catch (Exception ex)
        {
            // Any failure shows its message and resets the bars to 0.
            SetInstallUi(0, ex.Message);
        }
        finally
        {
            BtnInstall.IsEnabled = true;
            BtnInstallHome.IsEnabled = true;
        }
    }

    private void PersistAndApply()
    {
        // Only the Game page path box is read here, and a blank box keeps the stored path.
        if (!string.IsNullOrWhiteSpace(TxtIso.Text))
            _settings.IsoPath = TxtIso.Text.Trim();
        ReadUiIntoSettings();
        _settings.EnsureDefaults(_projectRoot);
        // The settings are saved before the game's TOML and the language sidecar are written; an
        // exception stops the sequence and reaches the caller.
        _settings.Save();
        GameSettingsToml.ApplyFromLauncher(_settings);
        GameProcess.WriteLanguageSidecar(_settings);
    }

    private void Play_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The settings are written out before the game starts, so it reads the current values.
            PersistAndApply();
            GameProcess.Start(_settings);
            var t = LauncherText.ForLanguageId(_settings.UserLanguage);
            TxtPlayMsg.Text = t.MsgLaunched;
            // The launcher is minimized only after a successful start.
            WindowState = WindowState.Minimized;
        }
        catch (Exception ex)
        {
            TxtPlayMsg.Text = ex.Message;
        }
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            PersistAndApply();
            var t = LauncherText.ForLanguageId(_settings.UserLanguage);
            TxtPlayMsg.Text = t.MsgSaved;
        }
        catch (Exception ex)
        {
            TxtPlayMsg.Text = ex.Message;
        }
        // Runs even after a failed save, so the status reflects what is on disk.
        RefreshStatus();
    }

    private void OpenAssets_Click(object sender, RoutedEventArgs e)
    {
        _settings.EnsureDefaults(_projectRoot);
        // Each folder is created before being opened, so the shell has a target; UseShellExecute
        // opens the folder in the default file manager.
        Directory.CreateDirectory(_settings.AssetsRoot);
        Process.Start(new ProcessStartInfo { FileName = _settings.AssetsRoot, UseShellExecute = true });
    }

    private void OpenPort_Click(object sender, RoutedEventArgs e)
    {
        _settings.EnsureDefaults(_projectRoot);
        Directory.CreateDirectory(_settings.PortRoot);
        Process.Start(new ProcessStartInfo { FileName = _settings.PortRoot, UseShellExecute = true });
    }

    private void OpenLogs_Click(object sender, RoutedEventArgs e)
    {
        _settings.EnsureDefaults(_projectRoot);
        // The logs folder sits under the port root.
        var logs = Path.Combine(_settings.PortRoot, "logs");
        Directory.CreateDirectory(logs);
        Process.Start(new ProcessStartInfo { FileName = logs, UseShellExecute = true });
    }
}
