/*
 * Supplies the WPF FontFamily used for launcher chrome text from an embedded font resource. The
 * first read of Family unpacks the resource (repeating-key XOR, raw Deflate, then a TrueType
 * header check), writes it to a uniquely named temp .ttf and builds a FontFamily that points at
 * that file by face name. The result is cached under a lock. On success the temp file is deleted
 * at process exit; on failure it is deleted at once, a system font list is used instead, and the
 * exception is recorded in Status.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Media;

namespace WarriorsLauncher.Services;

/// <summary>
/// UI typeface stored as an obfuscated blob (Assets/chrome.bin). Unpacked to a temp
/// .ttf and loaded via the file:// #NBA Warriors face name.
/// </summary>
public static class FontVault
{
    /// <summary>
    /// Has to match the family name stored inside the font file, since the FontFamily selects the
    /// face with "./#" plus this name.
    /// </summary>
    public const string FaceName = "NBA Warriors";

    private static readonly byte[] Key = "<font-xor-key>"u8.ToArray();
    private static readonly object Gate = new();
    private static FontFamily? _family;
    /// <summary>
    /// Set before the file is written, so TryDeleteTemp can remove it even when a later step
    /// throws.
    /// </summary>
    private static string? _tempPath;

    public static bool LoadedOk { get; private set; }

    public static string Status { get; private set; } = "not loaded";

    /// <summary>Family used by chrome text. Falls back to the system if decode fails.</summary>
    public static FontFamily Family
    {
        get
        {
            lock (Gate)
            {
                if (_family is not null)
                    return _family;

                try
                {
                    byte[] ttf = Unpack();
                    // The Guid in "N" format is 32 hex digits, so each run writes its own file and
                    // never reuses an older one.
                    _tempPath = Path.Combine(Path.GetTempPath(), $"twr-{Guid.NewGuid():N}.ttf");
                    File.WriteAllBytes(_tempPath, ttf);
                    _family = new FontFamily(new Uri(_tempPath, UriKind.Absolute), "./#" + FaceName);
                    int n = 0;
                    // Counts the typefaces the family exposes; a count of zero is turned into an
                    // exception so the fallback path takes over.
                    for (var it = _family.GetTypefaces().GetEnumerator(); it.MoveNext(); n++) { }
                    if (n == 0)
                        throw new InvalidOperationException("DirectWrite found 0 typefaces for " + FaceName);
                    LoadedOk = true;
                    Status = $"ok faces={n} path={_tempPath}";
                    // Cleanup is registered only after success; the failure path deletes the file
                    // straight away instead.
                    AppDomain.CurrentDomain.ProcessExit += (_, _) => TryDeleteTemp();
                }
                catch (Exception ex)
                {
                    LoadedOk = false;
                    Status = ex.GetType().Name + ": " + ex.Message;
                    // A file written before the failure is not used by the fallback, so it goes now.
                    TryDeleteTemp();
                    // WPF tries the comma-separated names in order, first Bahnschrift Condensed
                    // and then Segoe UI.
                    _family = new FontFamily("Bahnschrift Condensed, Segoe UI");
                }

                return _family;
            }
        }
    }

    private static byte[] Unpack()
    {
        const string resourceName = "WarriorsLauncher.Assets.chrome.bin";
        using Stream resource = typeof(FontVault).Assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException("missing " + resourceName);
        using var ms = new MemoryStream();
        resource.CopyTo(ms);
        byte[] encrypted = ms.ToArray();
        byte[] packed = new byte[encrypted.Length];
        for (int i = 0; i < encrypted.Length; i++)
            packed[i] = (byte)(encrypted[i] ^ Key[i % Key.Length]);

        using var input = new MemoryStream(packed);
        using var deflate = new DeflateStream(input, CompressionMode.Decompress);
        using var output = new MemoryStream();
        deflate.CopyTo(output);
        byte[] ttf = output.ToArray();
        // A TrueType file starts with version 0x00010000, so bytes 0 and 1 must be 0 and 1;
        // anything under 100 bytes is also rejected. A CFF-based OpenType file starting with
        // "OTTO" would fail this check.
        if (ttf.Length < 100 || ttf[0] != 0 || ttf[1] != 1)
            throw new InvalidOperationException("blob did not decompress to a TTF");
        return ttf;
    }

    private static void TryDeleteTemp()
    {
        try
        {
            // Delete errors are swallowed, because this also runs during process exit.
            if (_tempPath is not null && File.Exists(_tempPath))
                File.Delete(_tempPath);
        }
        catch
        {
            // process shutting down
        }
    }
}
