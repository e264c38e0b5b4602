/*
 * Loads a table of credits text keyed by language from an embedded resource and returns one body
 * per language. On first use, Ensure gets the bytes from Unpack, which reverses a repeating-key
 * XOR and then inflates raw Deflate data, and splits the UTF-8 text into lang|body lines. The map
 * is built once under a lock and cached for the life of the process. If loading fails, the map
 * holds a single English fallback and Status records the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace WarriorsLauncher.Services;

/// <summary>
/// Credits text per launcher language, read from the embedded Assets/notice.bin
/// (line format: lang|credits text).
/// </summary>
public static class CreditsVault
{
    /// <summary>
    /// Applied cyclically in Unpack; if it differs from the key the resource was built with,
    /// inflation fails and the fallback text is used.
    /// </summary>
    private static readonly byte[] Key = "<notice-xor-key>"u8.ToArray();
    private static readonly object Gate = new();
    /// <summary>
    /// Null until the first Ensure call; after that it is never replaced, so the first load's
    /// outcome, success or fallback, lasts for the process.
    /// </summary>
    private static Dictionary<string, string>? _byLang;

    /// <summary>
    /// Stays false, with Status at "not loaded", until BodyFor has triggered the first load.
    /// </summary>
    public static bool LoadedOk { get; private set; }

    public static string Status { get; private set; } = "not loaded";

    /// <summary>Credits body for the given launcher language; falls back to English.</summary>
    public static string BodyFor(string? langCode)
    {
        Dictionary<string, string> map = Ensure();
        // Null or blank input means English; otherwise the code is trimmed and lowered, so " DE "
        // looks up "de".
        string lang = string.IsNullOrWhiteSpace(langCode) ? "en" : langCode.Trim().ToLowerInvariant();
        if (map.TryGetValue(lang, out string? body) && !string.IsNullOrWhiteSpace(body))
            return body;
        // An unknown language falls back to "en". An empty string comes back only when the
        // resource loaded but had no "en" line, because the failure path always adds one.
        return map.TryGetValue("en", out body) ? body : "";
    }

    private static Dictionary<string, string> Ensure()
    {
        lock (Gate)
        {
            if (_byLang is not null)
                return _byLang;

            // Assigned before parsing so the catch block still has a dictionary to put the
            // fallback into.
            _byLang = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string text = Encoding.UTF8.GetString(Unpack());
                // Splitting on both CR and LF with empty entries removed accepts CRLF and LF files
                // alike.
                foreach (string raw in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith('#'))
                        continue;
                    int i = line.IndexOf('|');
                    // Needs at least one character on each side of the first '|', so "|x" and
                    // "de|" are skipped; later bars stay in the body, as "en|a|b" gives "a|b".
                    if (i <= 0 || i >= line.Length - 1)
                        continue;
                    string lang = line[..i].Trim().ToLowerInvariant();
                    string body = line[(i + 1)..].Trim();
                    if (lang.Length > 0 && body.Length > 0)
                        _byLang[lang] = body;
                }

                // Thrown on purpose so an empty table takes the same fallback path as a read or
                // inflate error.
                if (_byLang.Count == 0)
                    throw new InvalidOperationException("notice.bin had no credit lines");

                LoadedOk = true;
                Status = $"ok langs={_byLang.Count}";
            }
            catch (Exception ex)
            {
                LoadedOk = false;
                Status = ex.GetType().Name + ": " + ex.Message;
                // Fallback English credits; LoadedOk being false tells callers the text came from
                // here.
                _byLang["en"] = "EUR bring-up: Jordan Example (jexample). Runtime SDK: sample-dev / SampleRuntimeSdk. See CONTRIBUTING.md.";
            }

            return _byLang;
        }
    }

    private static byte[] Unpack()
    {
        const string resourceName = "WarriorsLauncher.Assets.notice.bin";
        using Stream res = typeof(CreditsVault).Assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException("missing " + resourceName);
        using var ms = new MemoryStream();
        res.CopyTo(ms);
        byte[] encrypted = ms.ToArray();
        byte[] packed = new byte[encrypted.Length];
        // Byte i is XORed with Key[i % Key.Length]; with a 10-byte key, byte 23 would use Key[3].
        for (int i = 0; i < encrypted.Length; i++)
            packed[i] = (byte)(encrypted[i] ^ Key[i % Key.Length]);

        using var input = new MemoryStream(packed);
        // DeflateStream reads raw Deflate data, with no zlib or gzip header in front.
        using var deflate = new DeflateStream(input, CompressionMode.Decompress);
        using var output = new MemoryStream();
        deflate.CopyTo(output);
        return output.ToArray();
    }
}
