/*
 * Supplies the launcher's on-screen text in five languages, chosen from the numeric language id
 * the game uses. Each language is a Bundle object with one string per UI label, hint or message.
 * ByCode builds all five bundles once when the class is first used, and every lookup hands back
 * those shared instances. English and Italian set every string themselves. German, French and
 * Spanish set only part of them, and WithEnFallback fills each of their empty strings from a fresh
 * English bundle through Nz. ForLanguageId and CodeForId both go through LanguageCatalog.ById and
 * fall back to English, or the "en" code, when the id or its code is unknown.
 */
using System;
using System.Collections.Generic;

namespace WarriorsLauncher.Services;

/// <summary>
/// Human-readable UI strings per XC language, resolved through
/// <see cref="LanguageCatalog.ById"/> — the launcher UI follows the
/// same language the user picks for the game. English is the fallback for any
/// missing key or unsupported language.
/// </summary>
public static class LauncherText
{
    /// <summary>
    /// Flat record of every piece of launcher text, with one init-only string property per label,
    /// menu entry, option name, hint or status message. A UI reads a property by name rather than
    /// by a string key, so a misspelt key is a compile error and not a missing translation at run
    /// time. Adding a property means adding it to En(), to It(), and to the copy list in
    /// WithEnFallback. Without the copy list entry, German, French and Spanish keep the empty
    /// default for it even though English has a value.
    /// </summary>
    public sealed class Bundle
    {
        /// <summary>
        /// Every property defaults to the empty string and can only be set in an object
        /// initializer, so a bundle cannot change after it is built. An unset property counts as
        /// missing to Nz, and that is how a partial translation picks up the English text for it.
        /// </summary>
        public string WindowTitle { get; init; } = "";
        public string NavHome { get; init; } = "";
        public string NavVideo { get; init; } = "";
        public string NavControls { get; init; } = "";
        public string NavGame { get; init; } = "";
        public string NavAdvanced { get; init; } = "";
        public string NavAbout { get; init; } = "";
        public string QuickSettings { get; init; } = "";
        /// <summary>
        /// FirstSetup, FirstSetupSub and ReadyNeedSetup are set only by En() and It(). German,
        /// French and Spanish show the English wording for them through WithEnFallback.
        /// </summary>
        public string FirstSetup { get; init; } = "";
        public string FirstSetupSub { get; init; } = "";
        public string ReadyNeedSetup { get; init; } = "";
        public string HomeSub { get; init; } = "";
        public string DisplayMode { get; init; } = "";
        public string WindowSize { get; init; } = "";
        public string RenderResolution { get; init; } = "";
        public string FpsCounter { get; init; } = "";
        public string FrameRate { get; init; } = "";
        public string VSync { get; init; } = "";
        public string VideoTitle { get; init; } = "";
        public string VideoSub { get; init; } = "";
        public string DisplaySec { get; init; } = "";
        public string RenderingSec { get; init; } = "";
        public string GraphicsApi { get; init; } = "";
        public string Upscaler { get; init; } = "";
        public string TextureFiltering { get; init; } = "";
        public string FrameGeneration { get; init; } = "";
        public string DlssModel { get; init; } = "";
        public string Sharpness { get; init; } = "";
        public string CustomTex { get; init; } = "";
        public string ControlsTitle { get; init; } = "";
        public string ControlsSub { get; init; } = "";
        public string General { get; init; } = "";
        public string KeyboardMouse { get; init; } = "";
        public string InvertY { get; init; } = "";
        public string Vibration { get; init; } = "";
        public string ControlsHint { get; init; } = "";
        public string GameTitle { get; init; } = "";
        public string GameSub { get; init; } = "";
        public string LanguageSec { get; init; } = "";
        public string LangNote { get; init; } = "";
        public string YourGameSec { get; init; } = "";
        public string DiscImage { get; init; } = "";
        public string BrowseIso { get; init; } = "";
        public string Install { get; init; } = "";
        public string OpenGameFolder { get; init; } = "";
        public string ExtractAlso { get; init; } = "";
        public string LauncherSec { get; init; } = "";
        public string Binary { get; init; } = "";
        public string Assets { get; init; } = "";
        public string AdvTitle { get; init; } = "";
        public string AdvSub { get; init; } = "";
        public string AboutTitle { get; init; } = "";
        public string AboutBody { get; init; } = "";
        public string BtnPlay { get; init; } = "";
        public string Save { get; init; } = "";
        public string Ready { get; init; } = "";
        public string ReadyMissing { get; init; } = "";
        public string StatusLanguage { get; init; } = "";
        /// <summary>
        /// Holds three composite-format placeholders, {0}, {1} and {2}, and every language's text
        /// keeps all three. The same argument list then fills each translation, and a missing
        /// placeholder would just drop that value from the line.
        /// </summary>
        public string LangHint { get; init; } = "";
        /// <summary>
        /// Two placeholders, {0} and {1}, kept in every translation in the same order as in
        /// LangHint. The same pair of values can then fill both messages.
        /// </summary>
        public string LangApplied { get; init; } = "";
        public string IsoBrowseTitle { get; init; } = "";
        public string Version { get; init; } = "";
        public string MsgSaved { get; init; } = "";
        public string MsgLaunched { get; init; } = "";
        /// <summary>
        /// On, Off and every Opt* option label after them are set only in En() and It(). In the
        /// other three languages, dropdowns show these option names in English.
        /// </summary>
        public string On { get; init; } = "";
        public string Off { get; init; } = "";
        public string OptBorderless { get; init; } = "";
        public string OptFullscreen { get; init; } = "";
        public string OptWindowed { get; init; } = "";
        public string OptDesktop { get; init; } = "";
        public string OptMonitorRefresh { get; init; } = "";
        public string OptUnlimited { get; init; } = "";
        public string OptMatchWindow { get; init; } = "";
        public string OptBalanced { get; init; } = "";
        public string OptQuality { get; init; } = "";
        public string OptUltraQuality { get; init; } = "";
        public string OptPerformance { get; init; } = "";
        public string OptUltraPerf { get; init; } = "";
        public string OptNativeAa { get; init; } = "";
        public string OptD3d12 { get; init; } = "";
        public string OptVulkan { get; init; } = "";
        public string OptFsr { get; init; } = "";
        public string OptDlss { get; init; } = "";
        public string OptXess { get; init; } = "";
        public string OptFsrFg { get; init; } = "";
        public string OptDlssFg { get; init; } = "";
        public string OptDefault { get; init; } = "";
        public string OptAnisoOff { get; init; } = "";
        /// <summary>
        /// The Hint* tooltips, like the option labels above, are written only for English and
        /// Italian. German, French and Spanish inherit them through WithEnFallback.
        /// </summary>
        public string HintBorderless { get; init; } = "";
        public string HintWindow { get; init; } = "";
        public string HintVSync { get; init; } = "";
        public string HintApi { get; init; } = "";
        public string HintRender { get; init; } = "";
        public string HintUpscaler { get; init; } = "";
        public string HintAniso { get; init; } = "";
        public string HintFps { get; init; } = "";
        public string HintFrameGen { get; init; } = "";
        public string HintDlss { get; init; } = "";
        public string PresetSec { get; init; } = "";
        public string Preset { get; init; } = "";
        public string HintPreset { get; init; } = "";
        public string BtnUseRecommended { get; init; } = "";
        public string OptCustom { get; init; } = "";
        /// <summary>
        /// Four placeholders. {0} and {1} sit next to each other with no text between them, so
        /// whatever fills {1} is joined directly onto {0}. {2} and {3} follow the literal "tier"
        /// and "recommended" text.
        /// </summary>
        public string GpuLine { get; init; } = "";
        /// <summary>
        /// The fallback line names the Balanced preset as fixed text, in the same words as
        /// OptBalanced, rather than taking it from a placeholder.
        /// </summary>
        public string GpuLineUnknown { get; init; } = "";
        public string AdvVulkan { get; init; } = "";
        public string AdvVulkanBody { get; init; } = "";
        public string AdvFiles { get; init; } = "";
        public string AdvOpenLogs { get; init; } = "";
        public string AdvOpenPort { get; init; } = "";
        public string AdvUpscaler { get; init; } = "";
        public string AdvRefreshDll { get; init; } = "";
        public string AdvInGame { get; init; } = "";
        public string AdvInGameBody { get; init; } = "";
        public string AboutHow { get; init; } = "";
        public string AboutCredits { get; init; } = "";
        public string AboutCreditsBody { get; init; } = "";
        public string AboutLegal { get; init; } = "";
        public string AboutLegalBody { get; init; } = "";
    }

    /// <summary>
    /// Maps a language code to its ready-built bundle, filled once by the static field initializer
    /// the first time LauncherText is touched. The comparer ignores case, so a catalog code such as
    /// "DE" or "De" still finds the "de" entry. Only these five codes exist. Any other code misses
    /// and the callers below fall back to the "en" entry. The bundles are shared and cannot be
    /// changed, so repeated lookups return the same object, not a copy.
    /// </summary>
    private static readonly Dictionary<string, Bundle> ByCode = new(StringComparer.OrdinalIgnoreCase)
    {
        ["en"] = En(),
        ["it"] = It(),
        ["de"] = De(),
        ["fr"] = Fr(),
        ["es"] = Es(),
    };

    /// <summary>
    /// Turns the game's numeric language id into the bundle the launcher shows. It resolves the id
    /// to a code through LanguageCatalog and looks the code up in ByCode. It never returns null: an
    /// unknown id, or a known id whose code has no bundle here, both end in the English bundle. For
    /// example, a code of "fr" returns the French bundle, which is already filled from English
    /// where French text is absent. A code outside the five returns English.
    /// </summary>
    public static Bundle ForLanguageId(uint xcLanguage)
    {
        // May be null when the catalog has no entry for the id. The null check on the next line
        // handles that before Code is read.
        var detected = LanguageCatalog.ById(xcLanguage);
        // Needs both a catalog hit and a bundle for its code. The && stops evaluation after a null
        // result, so Code is never read on a missing entry.
        if (detected != null && ByCode.TryGetValue(detected.Code, out var b))
            return b;
        // The "en" key is always present in ByCode, so this indexer lookup cannot miss.
        return ByCode["en"];
    }

    /// <summary>
    /// Returns the catalog's code for the id even when ByCode has no bundle for it. A language
    /// outside the five gives its own code here, while ForLanguageId shows English for the same id.
    /// The ?. and ?? together give "en" when the catalog returns null or an entry whose Code is
    /// null.
    /// </summary>
    public static string CodeForId(uint xcLanguage)
        => LanguageCatalog.ById(xcLanguage)?.Code ?? "en";

    /// <summary>
    /// The complete English bundle, which sets every property of Bundle. It builds a new object on
    /// each call: once for the "en" entry of ByCode, and once more inside each WithEnFallback call.
    /// </summary>
    private static Bundle En() => new()
    {
        WindowTitle = "The Warriors — Recomp",
        NavHome = "HOME",
        NavVideo = "VIDEO",
        NavControls = "CONTROLS",
        NavGame = "GAME",
        NavAdvanced = "ADVANCED",
        NavAbout = "ABOUT",
        QuickSettings = "QUICK SETTINGS",
        FirstSetup = "FIRST SETUP",
        FirstSetupSub = "Bring your own legally owned European disc image, then install it into assets. Settings unlock after that.",
        ReadyNeedSetup = "Finish FIRST SETUP before you play.",
        HomeSub = "How the game is shown: the window, the 3D resolution and the frame rate.",
        DisplayMode = "Display mode",
        WindowSize = "Window size",
        RenderResolution = "Render resolution",
        FpsCounter = "FPS counter",
        FrameRate = "Frame rate",
        VSync = "VSync",
        VideoTitle = "VIDEO",
        VideoSub = "How the game is shown: the window, the 3D resolution and the frame rate.",
        DisplaySec = "DISPLAY",
        RenderingSec = "RENDERING",
        GraphicsApi = "Graphics API",
        Upscaler = "Upscaler",
        TextureFiltering = "Texture filtering",
        FrameGeneration = "Frame generation",
        DlssModel = "DLSS model",
        Sharpness = "Sharpness",
        CustomTex = "Custom textures",
        ControlsTitle = "CONTROLS",
        ControlsSub = "Keyboard, mouse and controller all work together; whichever you use answers.",
        General = "GENERAL",
        KeyboardMouse = "Keyboard and mouse",
        InvertY = "Invert camera Y",
        Vibration = "Vibration",
        ControlsHint = "WASD move. Click to capture mouse look; F1 toggles, Esc releases (Esc is not Back — use Backspace). Space / Shift / E / F actions.",
        GameTitle = "GAME",
        GameSub = "Your copy of the game, its language and the launcher itself.",
        LanguageSec = "LANGUAGE",
        LangNote = "English is the standard. Others play where your disc has them. The launcher UI follows this language.",
        YourGameSec = "YOUR GAME",
        DiscImage = "Disc image",
        BrowseIso = "Choose the ISO…",
        Install = "Install into assets",
        OpenGameFolder = "Open the game folder",
        ExtractAlso = "Also extract with extract-xiso (optional)",
        LauncherSec = "LAUNCHER",
        Binary = "Binary",
        Assets = "Assets",
        AdvTitle = "ADVANCED",
        AdvSub = "Logs, folders and runtime.",
        AboutTitle = "ABOUT",
        AboutBody = "The game's Xbox code is statically recompiled into native x64 (XboxXBERecomp). Nothing from the game ships with the port.",
        BtnPlay = "PLAY",
        Save = "Save",
        Ready = "Ready to play. Changes are saved when you press Play.",
        ReadyMissing = "Warriors.exe missing — build or sync the port folder.",
        StatusLanguage = "Language",
        LangHint = "Game language → XC_LANGUAGE={0} ({1}). Packs: {2}. Launcher UI uses this language.",
        LangApplied = "Applied XC_LANGUAGE={0} ({1}). Launcher UI updated.",
        IsoBrowseTitle = "Select The Warriors EUR ISO",
        Version = "EUR · native recompilation",
        MsgSaved = "Saved.",
        MsgLaunched = "Launched. First start may open a compile progress window.",
        On = "On",
        Off = "Off",
        OptBorderless = "Borderless",
        OptFullscreen = "Fullscreen",
        OptWindowed = "Windowed",
        OptDesktop = "Desktop (native)",
        OptMonitorRefresh = "Monitor refresh",
        OptUnlimited = "Unlimited",
        OptMatchWindow = "Match the window",
        OptBalanced = "Balanced",
        OptQuality = "Quality",
        OptUltraQuality = "Ultra Quality",
        OptPerformance = "Performance",
        OptUltraPerf = "Ultra Performance",
        OptNativeAa = "Native AA (DLAA)",
        OptD3d12 = "Direct3D 12 (supported)",
        OptVulkan = "Vulkan (needs vkd3d-proton — not wired yet)",
        OptFsr = "AMD FSR (any GPU)",
        OptDlss = "DLSS (NVIDIA RTX)",
        OptXess = "XeSS (any GPU)",
        OptFsrFg = "FSR Frame Gen",
        OptDlssFg = "DLSS Frame Gen + Reflex",
        OptDefault = "Default",
        OptAnisoOff = "Off (as the game asks)",
        HintBorderless = "Borderless fills the screen and switches instantly.",
        HintWindow = "Output size.",
        HintVSync = "Turn VSync off for rates above your monitor's.",
        HintApi = "D3D12 only for now. Vulkan is disabled until it is wired.",
        HintRender = "The frame's height. Match the window = 100%.",
        HintUpscaler = "AMD FSR / DLSS / XeSS. This host runs FSR 1.0; others fall back until wired.",
        HintAniso = "Anisotropic filtering keeps far-off ground sharp.",
        HintFps = "The game runs every frame natively at this rate.",
        HintFrameGen = "Generated frames between the game's own. Not in this host yet.",
        HintDlss = "Which DLSS model runs.",
        PresetSec = "GRAPHICS PRESET",
        Preset = "Preset",
        HintPreset = "Bundles upscaler, filmic and filtering for your GPU tier.",
        BtnUseRecommended = "Use recommended",
        OptCustom = "Custom",
        GpuLine = "Detected: {0}{1} — tier {2} — recommended: {3}",
        GpuLineUnknown = "GPU not detected — recommended: Balanced.",
        AdvVulkan = "VULKAN",
        AdvVulkanBody = "Vulkan is disabled in this build. The host runs Direct3D 12 only; the API selector cannot switch.",
        AdvFiles = "FILES",
        AdvOpenLogs = "Open the logs folder",
        AdvOpenPort = "Open port folder",
        AdvUpscaler = "UPSCALER RUNTIME",
        AdvRefreshDll = "Refresh DLL status",
        AdvInGame = "IN GAME",
        AdvInGameBody = "F10 toggles the performance overlay setting.",
        AboutHow = "HOW IT WORKS",
        AboutCredits = "CREDITS",
        AboutCreditsBody = "",
        AboutLegal = "LEGAL",
        AboutLegalBody = "The Warriors is a trademark of its owners. This project is not affiliated with Rockstar Games, Take-Two Interactive or Paramount. Bring your own legally owned EUR dump. MIT covers only original repo work — see LICENSE.",
    };

    /// <summary>
    /// The Italian bundle sets every property itself and is not passed through WithEnFallback. A
    /// property that is not set here keeps its empty default instead of showing English, so new
    /// Bundle properties must be added here by hand.
    /// </summary>
    private static Bundle It() => new()
    {
        WindowTitle = "The Warriors — Recomp",
        NavHome = "HOME",
        NavVideo = "VIDEO",
        NavControls = "COMANDI",
        NavGame = "GIOCO",
        NavAdvanced = "AVANZATE",
        NavAbout = "INFO",
        QuickSettings = "IMPOSTAZIONI RAPIDE",
        FirstSetup = "PRIMO SETUP",
        FirstSetupSub = "Porta la tua immagine disco EUR di proprietà legale, poi installala in assets. Le impostazioni si sbloccano dopo.",
        ReadyNeedSetup = "Completa il PRIMO SETUP prima di giocare.",
        HomeSub = "Come viene mostrato il gioco: finestra, risoluzione 3D e frame rate.",
        DisplayMode = "Modalità display",
        WindowSize = "Dimensione finestra",
        RenderResolution = "Risoluzione render",
        FpsCounter = "Contatore FPS",
        FrameRate = "Frame rate",
        VSync = "VSync",
        VideoTitle = "VIDEO",
        VideoSub = "Come viene mostrato il gioco: finestra, risoluzione 3D e frame rate.",
        DisplaySec = "DISPLAY",
        RenderingSec = "RENDERING",
        GraphicsApi = "API grafica",
        Upscaler = "Upscaler",
        TextureFiltering = "Filtro texture",
        FrameGeneration = "Frame generation",
        DlssModel = "Modello DLSS",
        Sharpness = "Nitidezza",
        CustomTex = "Texture custom",
        ControlsTitle = "COMANDI",
        ControlsSub = "Tastiera, mouse e controller funzionano insieme; risponde quello che usi.",
        General = "GENERALE",
        KeyboardMouse = "Tastiera e mouse",
        InvertY = "Inverti camera Y",
        Vibration = "Vibrazione",
        ControlsHint = "WASD muovi. Click per catturare il mouse; F1 alterna, Esc rilascia (Esc non è Indietro — usa Backspace). Spazio / Shift / E / F azioni.",
        GameTitle = "GIOCO",
        GameSub = "La tua copia del gioco, la lingua e il launcher.",
        LanguageSec = "LINGUA",
        LangNote = "L’inglese è lo standard. Le altre lingue dove il disco le ha. L’interfaccia del launcher segue questa lingua.",
        YourGameSec = "IL TUO GIOCO",
        DiscImage = "Immagine disco",
        BrowseIso = "Scegli l’ISO…",
        Install = "Installa in assets",
        OpenGameFolder = "Apri cartella gioco",
        ExtractAlso = "Estrai anche con extract-xiso (opzionale)",
        LauncherSec = "LAUNCHER",
        Binary = "Eseguibile",
        Assets = "Assets",
        AdvTitle = "AVANZATE",
        AdvSub = "Log, cartelle e runtime.",
        AboutTitle = "INFO",
        AboutBody = "Il codice Xbox è ricompilato in x64 nativo (XboxXBERecomp). Nessun file di gioco è incluso nel port.",
        BtnPlay = "GIOCA",
        Save = "Salva",
        Ready = "Pronto. Le modifiche si salvano quando premi Gioca.",
        ReadyMissing = "Manca Warriors.exe — compila o sincronizza la cartella port.",
        StatusLanguage = "Lingua",
        LangHint = "Lingua di gioco → XC_LANGUAGE={0} ({1}). Pack: {2}. UI launcher in questa lingua.",
        LangApplied = "Applicato XC_LANGUAGE={0} ({1}). UI launcher aggiornata.",
        IsoBrowseTitle = "Seleziona l’ISO EUR di The Warriors",
        Version = "EUR · ricompilazione nativa",
        MsgSaved = "Salvato.",
        MsgLaunched = "Avviato. Al primo avvio può aprirsi la finestra di compilazione.",
        On = "On",
        Off = "Off",
        OptBorderless = "Borderless",
        OptFullscreen = "Schermo intero",
        OptWindowed = "Finestra",
        OptDesktop = "Desktop (nativo)",
        OptMonitorRefresh = "Refresh monitor",
        OptUnlimited = "Illimitato",
        OptMatchWindow = "Come la finestra",
        OptBalanced = "Bilanciato",
        OptQuality = "Qualità",
        OptUltraQuality = "Ultra qualità",
        OptPerformance = "Prestazioni",
        OptUltraPerf = "Ultra prestazioni",
        OptNativeAa = "AA nativo (DLAA)",
        OptD3d12 = "Direct3D 12 (supportato)",
        OptVulkan = "Vulkan (serve vkd3d-proton — non ancora collegato)",
        OptFsr = "AMD FSR (qualsiasi GPU)",
        OptDlss = "DLSS (NVIDIA RTX)",
        OptXess = "XeSS (qualsiasi GPU)",
        OptFsrFg = "FSR Frame Gen",
        OptDlssFg = "DLSS Frame Gen + Reflex",
        OptDefault = "Predefinito",
        OptAnisoOff = "Off (come chiede il gioco)",
        HintBorderless = "Borderless riempie lo schermo e cambia subito.",
        HintWindow = "Dimensione in uscita.",
        HintVSync = "Disattiva VSync per frame rate sopra il monitor.",
        HintApi = "Solo D3D12 per ora. Vulkan disabilitato finché non è collegato.",
        HintRender = "Altezza del frame. Come la finestra = 100%.",
        HintUpscaler = "AMD FSR / DLSS / XeSS. Questo host usa FSR 1.0; gli altri tornano indietro finché non collegati.",
        HintAniso = "Il filtro anisotropico tiene nitido il terreno lontano.",
        HintFps = "Il gioco gira ogni frame in modo nativo a questo rate.",
        HintFrameGen = "Frame generati tra quelli del gioco. Non ancora in questo host.",
        HintDlss = "Quale modello DLSS viene usato.",
        PresetSec = "PRESET GRAFICI",
        Preset = "Preset",
        HintPreset = "Raggruppa upscaler, filmic e filtri in base al tier GPU.",
        BtnUseRecommended = "Usa consigliato",
        OptCustom = "Personalizzato",
        GpuLine = "Rilevata: {0}{1} — tier {2} — consigliato: {3}",
        GpuLineUnknown = "GPU non rilevata — consigliato: Bilanciato.",
        AdvVulkan = "VULKAN",
        AdvVulkanBody = "Vulkan è disabilitato in questa build. L’host usa solo Direct3D 12; il selettore API non può cambiare.",
        AdvFiles = "FILE",
        AdvOpenLogs = "Apri cartella log",
        AdvOpenPort = "Apri cartella port",
        AdvUpscaler = "RUNTIME UPSCALER",
        AdvRefreshDll = "Aggiorna stato DLL",
        AdvInGame = "IN GIOCO",
        AdvInGameBody = "F10 cambia l'impostazione overlay prestazioni.",
        AboutHow = "COME FUNZIONA",
        AboutCredits = "CREDITI",
        AboutCreditsBody = "",
        AboutLegal = "NOTE LEGALI",
        AboutLegalBody = "The Warriors è un marchio dei rispettivi proprietari. Progetto non affiliato a Rockstar Games, Take-Two o Paramount. Usa un dump EUR di tua proprietà. MIT solo sul lavoro originale del repo — vedi LICENSE.",
    };

    /// <summary>
    /// German translates the navigation, video, controls, game and about texts up to MsgLaunched.
    /// Everything else is left unset and filled in English by WithEnFallback: the first-setup
    /// texts, on/off, option names, hints, the preset and GPU lines, and the advanced and about
    /// sections beyond their titles. Setting a property here to "" has the same effect as leaving
    /// it out.
    /// </summary>
    private static Bundle De() => WithEnFallback(new Bundle
    {
        WindowTitle = "The Warriors — Recomp",
        NavHome = "HOME",
        NavVideo = "VIDEO",
        NavControls = "STEUERUNG",
        NavGame = "SPIEL",
        NavAdvanced = "ERWEITERT",
        NavAbout = "INFO",
        QuickSettings = "SCHNELLEINSTELLUNGEN",
        HomeSub = "Darstellung: Fenster, 3D-Auflösung und Bildrate.",
        DisplayMode = "Anzeigemodus",
        WindowSize = "Fenstergröße",
        RenderResolution = "Renderauflösung",
        FpsCounter = "FPS-Zähler",
        FrameRate = "Bildrate",
        VSync = "VSync",
        VideoTitle = "VIDEO",
        VideoSub = "Darstellung: Fenster, 3D-Auflösung und Bildrate.",
        DisplaySec = "ANZEIGE",
        RenderingSec = "RENDERING",
        GraphicsApi = "Grafik-API",
        Upscaler = "Upscaler",
        TextureFiltering = "Texturfilter",
        FrameGeneration = "Frame Generation",
        DlssModel = "DLSS-Modell",
        Sharpness = "Schärfe",
        CustomTex = "Eigene Texturen",
        ControlsTitle = "STEUERUNG",
        ControlsSub = "Tastatur, Maus und Controller funktionieren zusammen.",
        General = "ALLGEMEIN",
        KeyboardMouse = "Tastatur und Maus",
        InvertY = "Kamera Y umkehren",
        Vibration = "Vibration",
        ControlsHint = "Volles Remapping folgt später. Flags gehen in settings.toml.",
        GameTitle = "SPIEL",
        GameSub = "Dein Spiel, Sprache und Launcher.",
        LanguageSec = "SPRACHE",
        LangNote = "Englisch ist Standard. Andere Sprachen je nach Disc. Die Launcher-UI folgt dieser Sprache.",
        YourGameSec = "DEIN SPIEL",
        DiscImage = "Disc-Image",
        BrowseIso = "ISO wählen…",
        Install = "In assets installieren",
        OpenGameFolder = "Spielordner öffnen",
        ExtractAlso = "Auch mit extract-xiso entpacken (optional)",
        LauncherSec = "LAUNCHER",
        Binary = "Programm",
        Assets = "Assets",
        AdvTitle = "ERWEITERT",
        AdvSub = "Hintergrund, Logs und Ordner.",
        AboutTitle = "INFO",
        AboutBody = "Xbox-Code wird nativ nach x64 recompiliert (XboxXBERecomp). Keine Spieldaten im Port.",
        BtnPlay = "SPIELEN",
        Save = "Speichern",
        Ready = "Bereit. Änderungen speichern sich beim Spielen.",
        ReadyMissing = "Warriors.exe fehlt — Port-Ordner bauen/syncen.",
        StatusLanguage = "Sprache",
        LangHint = "Spielsprache → XC_LANGUAGE={0} ({1}). Packs: {2}. Launcher-UI in dieser Sprache.",
        LangApplied = "XC_LANGUAGE={0} ({1}) gesetzt. Launcher-UI aktualisiert.",
        IsoBrowseTitle = "EUR-ISO von The Warriors wählen",
        Version = "EUR · native Rekompilation",
        MsgSaved = "Gespeichert.",
        MsgLaunched = "Gestartet. Erster Start kann das Compile-Fenster öffnen.",
    });

    /// <summary>
    /// French covers the same set of properties as German. The rest comes from English through
    /// WithEnFallback.
    /// </summary>
    private static Bundle Fr() => WithEnFallback(new Bundle
    {
        WindowTitle = "The Warriors — Recomp",
        NavHome = "ACCUEIL",
        NavVideo = "VIDEO",
        NavControls = "COMMANDES",
        NavGame = "JEU",
        NavAdvanced = "AVANCÉ",
        NavAbout = "À PROPOS",
        QuickSettings = "RÉGLAGES RAPIDES",
        HomeSub = "Affichage : fenêtre, résolution 3D et fréquence d’images.",
        DisplayMode = "Mode d’affichage",
        WindowSize = "Taille de fenêtre",
        RenderResolution = "Résolution de rendu",
        FpsCounter = "Compteur FPS",
        FrameRate = "Fréquence",
        VSync = "VSync",
        VideoTitle = "VIDEO",
        VideoSub = "Affichage : fenêtre, résolution 3D et fréquence d’images.",
        DisplaySec = "AFFICHAGE",
        RenderingSec = "RENDU",
        GraphicsApi = "API graphique",
        Upscaler = "Upscaler",
        TextureFiltering = "Filtrage texture",
        FrameGeneration = "Frame generation",
        DlssModel = "Modèle DLSS",
        Sharpness = "Netteté",
        CustomTex = "Textures custom",
        ControlsTitle = "COMMANDES",
        ControlsSub = "Clavier, souris et manette fonctionnent ensemble.",
        General = "GÉNÉRAL",
        KeyboardMouse = "Clavier et souris",
        InvertY = "Inverser caméra Y",
        Vibration = "Vibration",
        ControlsHint = "Le remapping complet viendra plus tard. Flags écrits dans settings.toml.",
        GameTitle = "JEU",
        GameSub = "Votre copie, la langue et le launcher.",
        LanguageSec = "LANGUE",
        LangNote = "L’anglais est la norme. Autres langues selon le disque. L’UI du launcher suit cette langue.",
        YourGameSec = "VOTRE JEU",
        DiscImage = "Image disque",
        BrowseIso = "Choisir l’ISO…",
        Install = "Installer dans assets",
        OpenGameFolder = "Ouvrir le dossier du jeu",
        ExtractAlso = "Aussi extraire avec extract-xiso (optionnel)",
        LauncherSec = "LAUNCHER",
        Binary = "Exécutable",
        Assets = "Assets",
        AdvTitle = "AVANCÉ",
        AdvSub = "Fond, journaux et dossiers.",
        AboutTitle = "À PROPOS",
        AboutBody = "Le code Xbox est recompilé en x64 natif (XboxXBERecomp). Aucune donnée de jeu n’est fournie.",
        BtnPlay = "JOUER",
        Save = "Enregistrer",
        Ready = "Prêt. Les changements s’enregistrent quand vous lancez.",
        ReadyMissing = "Warriors.exe manquant — compiler/sync le dossier port.",
        StatusLanguage = "Langue",
        LangHint = "Langue du jeu → XC_LANGUAGE={0} ({1}). Packs : {2}. UI launcher dans cette langue.",
        LangApplied = "XC_LANGUAGE={0} ({1}) appliqué. UI launcher mise à jour.",
        IsoBrowseTitle = "Sélectionner l’ISO EUR de The Warriors",
        Version = "EUR · recompilation native",
        MsgSaved = "Enregistré.",
        MsgLaunched = "Lancé. Le premier démarrage peut ouvrir la fenêtre de compilation.",
    });

    /// <summary>
    /// Spanish follows the same partial pattern as German and French. Every property it leaves
    /// unset is copied from English.
    /// </summary>
    private static Bundle Es() => WithEnFallback(new Bundle
    {
        WindowTitle = "The Warriors — Recomp",
        NavHome = "INICIO",
        NavVideo = "VIDEO",
        NavControls = "CONTROLES",
        NavGame = "JUEGO",
        NavAdvanced = "AVANZADO",
        NavAbout = "ACERCA",
        QuickSettings = "AJUSTES RÁPIDOS",
        HomeSub = "Cómo se muestra el juego: ventana, resolución 3D y frame rate.",
        DisplayMode = "Modo de pantalla",
        WindowSize = "Tamaño de ventana",
        RenderResolution = "Resolución de render",
        FpsCounter = "Contador FPS",
        FrameRate = "Frame rate",
        VSync = "VSync",
        VideoTitle = "VIDEO",
        VideoSub = "Cómo se muestra el juego: ventana, resolución 3D y frame rate.",
        DisplaySec = "PANTALLA",
        RenderingSec = "RENDER",
        GraphicsApi = "API gráfica",
        Upscaler = "Upscaler",
        TextureFiltering = "Filtro de texturas",
        FrameGeneration = "Frame generation",
        DlssModel = "Modelo DLSS",
        Sharpness = "Nitidez",
        CustomTex = "Texturas custom",
        ControlsTitle = "CONTROLES",
        ControlsSub = "Teclado, ratón y mando funcionan juntos.",
        General = "GENERAL",
        KeyboardMouse = "Teclado y ratón",
        InvertY = "Invertir cámara Y",
        Vibration = "Vibración",
        ControlsHint = "El remapeo completo llegará después. Flags en settings.toml.",
        GameTitle = "JUEGO",
        GameSub = "Tu copia, el idioma y el launcher.",
        LanguageSec = "IDIOMA",
        LangNote = "El inglés es el estándar. Otros idiomas según el disco. La UI del launcher sigue este idioma.",
        YourGameSec = "TU JUEGO",
        DiscImage = "Imagen de disco",
        BrowseIso = "Elegir ISO…",
        Install = "Instalar en assets",
        OpenGameFolder = "Abrir carpeta del juego",
        ExtractAlso = "También extraer con extract-xiso (opcional)",
        LauncherSec = "LAUNCHER",
        Binary = "Ejecutable",
        Assets = "Assets",
        AdvTitle = "AVANZADO",
        AdvSub = "Fondo, logs y carpetas.",
        AboutTitle = "ACERCA",
        AboutBody = "El código Xbox se recompila a x64 nativo (XboxXBERecomp). No se incluyen datos del juego.",
        BtnPlay = "JUGAR",
        Save = "Guardar",
        Ready = "Listo. Los cambios se guardan al pulsar Jugar.",
        ReadyMissing = "Falta Warriors.exe — compila/sincroniza la carpeta port.",
        StatusLanguage = "Idioma",
        LangHint = "Idioma del juego → XC_LANGUAGE={0} ({1}). Packs: {2}. UI del launcher en este idioma.",
        LangApplied = "Aplicado XC_LANGUAGE={0} ({1}). UI del launcher actualizada.",
        IsoBrowseTitle = "Seleccionar la ISO EUR de The Warriors",
        Version = "EUR · recompilación nativa",
        MsgSaved = "Guardado.",
        MsgLaunched = "Lanzado. El primer inicio puede abrir la ventana de compilación.",
    });

    /// <summary>
    /// Merges a partial translation with English one property at a time. For each property, Nz
    /// keeps the translated value when it is non-empty and otherwise takes the English one. It
    /// returns a new Bundle rather than changing the one passed in. For example, German sets
    /// NavHome to "HOME", which is kept, and leaves OptFullscreen unset, so the result holds
    /// "Fullscreen".
    /// </summary>
    private static Bundle WithEnFallback(Bundle partial)
    {
        // Builds English directly instead of reading ByCode["en"]. The merge therefore does not
        // depend on the order in which the dictionary initializer runs its entries, even though it
        // is called while ByCode is still being filled.
        var en = En();
        // The list of properties must match Bundle exactly. A property missing from this list
        // keeps its empty default in every merged language, whatever the partial or the English
        // bundle hold.
        return new Bundle
        {
            WindowTitle = Nz(partial.WindowTitle, en.WindowTitle),
            NavHome = Nz(partial.NavHome, en.NavHome),
            NavVideo = Nz(partial.NavVideo, en.NavVideo),
            NavControls = Nz(partial.NavControls, en.NavControls),
            NavGame = Nz(partial.NavGame, en.NavGame),
            NavAdvanced = Nz(partial.NavAdvanced, en.NavAdvanced),
            NavAbout = Nz(partial.NavAbout, en.NavAbout),
            QuickSettings = Nz(partial.QuickSettings, en.QuickSettings),
            FirstSetup = Nz(partial.FirstSetup, en.FirstSetup),
            FirstSetupSub = Nz(partial.FirstSetupSub, en.FirstSetupSub),
            ReadyNeedSetup = Nz(partial.ReadyNeedSetup, en.ReadyNeedSetup),
            HomeSub = Nz(partial.HomeSub, en.HomeSub),
            DisplayMode = Nz(partial.DisplayMode, en.DisplayMode),
            WindowSize = Nz(partial.WindowSize, en.WindowSize),
            RenderResolution = Nz(partial.RenderResolution, en.RenderResolution),
            FpsCounter = Nz(partial.FpsCounter, en.FpsCounter),
            FrameRate = Nz(partial.FrameRate, en.FrameRate),
            VSync = Nz(partial.VSync, en.VSync),
            VideoTitle = Nz(partial.VideoTitle, en.VideoTitle),
            VideoSub = Nz(partial.VideoSub, en.VideoSub),
            DisplaySec = Nz(partial.DisplaySec, en.DisplaySec),
            RenderingSec = Nz(partial.RenderingSec, en.RenderingSec),
            GraphicsApi = Nz(partial.GraphicsApi, en.GraphicsApi),
            Upscaler = Nz(partial.Upscaler, en.Upscaler),
            TextureFiltering = Nz(partial.TextureFiltering, en.TextureFiltering),
            FrameGeneration = Nz(partial.FrameGeneration, en.FrameGeneration),
            DlssModel = Nz(partial.DlssModel, en.DlssModel),
            Sharpness = Nz(partial.Sharpness, en.Sharpness),
            CustomTex = Nz(partial.CustomTex, en.CustomTex),
            ControlsTitle = Nz(partial.ControlsTitle, en.ControlsTitle),
            ControlsSub = Nz(partial.ControlsSub, en.ControlsSub),
            General = Nz(partial.General, en.General),
            KeyboardMouse = Nz(partial.KeyboardMouse, en.KeyboardMouse),
            InvertY = Nz(partial.InvertY, en.InvertY),
            Vibration = Nz(partial.Vibration, en.Vibration),
            ControlsHint = Nz(partial.ControlsHint, en.ControlsHint),
            GameTitle = Nz(partial.GameTitle, en.GameTitle),
            GameSub = Nz(partial.GameSub, en.GameSub),
            LanguageSec = Nz(partial.LanguageSec, en.LanguageSec),
            LangNote = Nz(partial.LangNote, en.LangNote),
            YourGameSec = Nz(partial.YourGameSec, en.YourGameSec),
            DiscImage = Nz(partial.DiscImage, en.DiscImage),
            BrowseIso = Nz(partial.BrowseIso, en.BrowseIso),
            Install = Nz(partial.Install, en.Install),
            OpenGameFolder = Nz(partial.OpenGameFolder, en.OpenGameFolder),
            ExtractAlso = Nz(partial.ExtractAlso, en.ExtractAlso),
            LauncherSec = Nz(partial.LauncherSec, en.LauncherSec),
            Binary = Nz(partial.Binary, en.Binary),
            Assets = Nz(partial.Assets, en.Assets),
            AdvTitle = Nz(partial.AdvTitle, en.AdvTitle),
            AdvSub = Nz(partial.AdvSub, en.AdvSub),
            AboutTitle = Nz(partial.AboutTitle, en.AboutTitle),
            AboutBody = Nz(partial.AboutBody, en.AboutBody),
            BtnPlay = Nz(partial.BtnPlay, en.BtnPlay),
            Save = Nz(partial.Save, en.Save),
            Ready = Nz(partial.Ready, en.Ready),
            ReadyMissing = Nz(partial.ReadyMissing, en.ReadyMissing),
            StatusLanguage = Nz(partial.StatusLanguage, en.StatusLanguage),
            LangHint = Nz(partial.LangHint, en.LangHint),
            LangApplied = Nz(partial.LangApplied, en.LangApplied),
            IsoBrowseTitle = Nz(partial.IsoBrowseTitle, en.IsoBrowseTitle),
            Version = Nz(partial.Version, en.Version),
            MsgSaved = Nz(partial.MsgSaved, en.MsgSaved),
            MsgLaunched = Nz(partial.MsgLaunched, en.MsgLaunched),
            On = Nz(partial.On, en.On),
            Off = Nz(partial.Off, en.Off),
            OptBorderless = Nz(partial.OptBorderless, en.OptBorderless),
            OptFullscreen = Nz(partial.OptFullscreen, en.OptFullscreen),
            OptWindowed = Nz(partial.OptWindowed, en.OptWindowed),
            OptDesktop = Nz(partial.OptDesktop, en.OptDesktop),
            OptMonitorRefresh = Nz(partial.OptMonitorRefresh, en.OptMonitorRefresh),
            OptUnlimited = Nz(partial.OptUnlimited, en.OptUnlimited),
            OptMatchWindow = Nz(partial.OptMatchWindow, en.OptMatchWindow),
            OptBalanced = Nz(partial.OptBalanced, en.OptBalanced),
            OptQuality = Nz(partial.OptQuality, en.OptQuality),
            OptUltraQuality = Nz(partial.OptUltraQuality, en.OptUltraQuality),
            OptPerformance = Nz(partial.OptPerformance, en.OptPerformance),
            OptUltraPerf = Nz(partial.OptUltraPerf, en.OptUltraPerf),
            OptNativeAa = Nz(partial.OptNativeAa, en.OptNativeAa),
            OptD3d12 = Nz(partial.OptD3d12, en.OptD3d12),
            OptVulkan = Nz(partial.OptVulkan, en.OptVulkan),
            OptFsr = Nz(partial.OptFsr, en.OptFsr),
            OptDlss = Nz(partial.OptDlss, en.OptDlss),
            OptXess = Nz(partial.OptXess, en.OptXess),
            OptFsrFg = Nz(partial.OptFsrFg, en.OptFsrFg),
            OptDlssFg = Nz(partial.OptDlssFg, en.OptDlssFg),
            OptDefault = Nz(partial.OptDefault, en.OptDefault),
            OptAnisoOff = Nz(partial.OptAnisoOff, en.OptAnisoOff),
            HintBorderless = Nz(partial.HintBorderless, en.HintBorderless),
            HintWindow = Nz(partial.HintWindow, en.HintWindow),
            HintVSync = Nz(partial.HintVSync, en.HintVSync),
            HintApi = Nz(partial.HintApi, en.HintApi),
            HintRender = Nz(partial.HintRender, en.HintRender),
            HintUpscaler = Nz(partial.HintUpscaler, en.HintUpscaler),
            HintAniso = Nz(partial.HintAniso, en.HintAniso),
            HintFps = Nz(partial.HintFps, en.HintFps),
            HintFrameGen = Nz(partial.HintFrameGen, en.HintFrameGen),
            HintDlss = Nz(partial.HintDlss, en.HintDlss),
            PresetSec = Nz(partial.PresetSec, en.PresetSec),
            Preset = Nz(partial.Preset, en.Preset),
            HintPreset = Nz(partial.HintPreset, en.HintPreset),
            BtnUseRecommended = Nz(partial.BtnUseRecommended, en.BtnUseRecommended),
            OptCustom = Nz(partial.OptCustom, en.OptCustom),
            GpuLine = Nz(partial.GpuLine, en.GpuLine),
            GpuLineUnknown = Nz(partial.GpuLineUnknown, en.GpuLineUnknown),
            AdvVulkan = Nz(partial.AdvVulkan, en.AdvVulkan),
            AdvVulkanBody = Nz(partial.AdvVulkanBody, en.AdvVulkanBody),
            AdvFiles = Nz(partial.AdvFiles, en.AdvFiles),
            AdvOpenLogs = Nz(partial.AdvOpenLogs, en.AdvOpenLogs),
            AdvOpenPort = Nz(partial.AdvOpenPort, en.AdvOpenPort),
            AdvUpscaler = Nz(partial.AdvUpscaler, en.AdvUpscaler),
            AdvRefreshDll = Nz(partial.AdvRefreshDll, en.AdvRefreshDll),
            AdvInGame = Nz(partial.AdvInGame, en.AdvInGame),
            AdvInGameBody = Nz(partial.AdvInGameBody, en.AdvInGameBody),
            AboutHow = Nz(partial.AboutHow, en.AboutHow),
            AboutCredits = Nz(partial.AboutCredits, en.AboutCredits),
            AboutCreditsBody = Nz(partial.AboutCreditsBody, en.AboutCreditsBody),
            AboutLegal = Nz(partial.AboutLegal, en.AboutLegal),
            AboutLegalBody = Nz(partial.AboutLegalBody, en.AboutLegalBody),
        };
    }

    /// <summary>
    /// Treats both null and the empty string as missing and returns the fallback for them. A string
    /// made only of whitespace counts as a real value and is kept. If the fallback is also empty,
    /// the result stays empty.
    /// </summary>
    private static string Nz(string? v, string fallback) => string.IsNullOrEmpty(v) ? fallback : v;
}
