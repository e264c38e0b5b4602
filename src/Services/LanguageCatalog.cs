using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace WarriorsLauncher.Services;

/// <summary>
/// A language the installed game supports.
/// </summary>
public sealed class DetectedLanguage
{
    /// <summary>Numeric language ID.</summary>
    public uint Id { get; init; }

    /// <summary>Lowercase ISO 639-1 code (<c>en</c>, <c>de</c>, ...).</summary>
    public string Code { get; init; } = "";

    public string DisplayName { get; init; } = "";

    public override string ToString() => DisplayName;
}

/// <summary>
/// ByToken refers to All by index, so reordering or inserting into All changes which language each
/// token maps to.
/// </summary>
public static class LanguageCatalog
{
    /// <summary>
    /// Every language the launcher knows about.
    /// </summary>
    public static readonly DetectedLanguage[] All =
    {
        new() { Id = 1,  Code = "en", DisplayName = "English"  },
        new() { Id = 3,  Code = "de", DisplayName = "Deutsch"  },
        new() { Id = 4,  Code = "fr", DisplayName = "Français" },
        new() { Id = 5,  Code = "es", DisplayName = "Español"  },
        new() { Id = 6,  Code = "it", DisplayName = "Italiano" },
    };

    /// <summary>
    /// Maps one token from an ISO name's parenthesized language list to a language.
    /// Each token in the list is looked up independently.
    /// </summary>
    private static readonly Dictionary<string, DetectedLanguage> ByToken = new(StringComparer.OrdinalIgnoreCase)
    {
        // English
        ["EN"] = All[0], ["ENG"] = All[0], ["ENGLISH"] = All[0],
        // German
        ["DE"] = All[1], ["GER"] = All[1], ["GERMAN"] = All[1], ["DEUTSCH"] = All[1],
        // French
        ["FR"] = All[2], ["FRE"] = All[2], ["FRENCH"] = All[2], ["FRANÇAIS"] = All[2], ["FRANCAIS"] = All[2],
        // Spanish
        ["ES"] = All[3], ["SPA"] = All[3], ["SPANISH"] = All[3], ["ESPAÑOL"] = All[3], ["ESPANOL"] = All[3],
        // Italian
        ["IT"] = All[4], ["ITA"] = All[4], ["ITALIAN"] = All[4], ["ITALIANO"] = All[4],
    };

    /// <summary>
    /// Parses the language tokens from an ISO's filename, read from its parenthesized
    /// groups. Without any recognized language, a European name yields the full list
    /// and any other name yields English only.
    /// </summary>
    public static IReadOnlyList<DetectedLanguage> DetectFromIsoName(string isoPath)
    {
        // A blank path offers every language rather than the English-only fallback.
        if (string.IsNullOrWhiteSpace(isoPath)) return All;
        var name = Path.GetFileNameWithoutExtension(isoPath);
        var found = new List<DetectedLanguage>();

        // Each parenthesized group is checked; for "Game (Europe) (En,Fr,De)" the first group is
        // skipped and the second yields English, French, German.
        foreach (Match m in Regex.Matches(name, @"\(([^)]+)\)"))
        {
            var inner = m.Groups[1].Value;
            // Only groups that hold a comma or a single known token are language lists.
            if (!inner.Contains(',') && !ByToken.ContainsKey(inner.Trim())) continue;
            // Order follows first appearance, and a language named twice, as in "En,English", is
            // added once.
            foreach (var token in inner.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                if (ByToken.TryGetValue(token, out var lang) && found.All(f => f.Id != lang.Id))
                    found.Add(lang);
        }

        // The region fallback applies only when no group named a known language.
        // The region names count only as whole words, so "Palace" or "Eureka" is no region.
        if (found.Count == 0 && Regex.IsMatch(name,
                @"(?<![A-Za-z])(Europe|PAL|EUR)(?![A-Za-z])", RegexOptions.IgnoreCase))
            return All;

        return found.Count > 0 ? found : All.Take(1).ToList(); // worst case: English only
    }

    /// <summary>Looks a language up by its ID.</summary>
    public static DetectedLanguage? ById(uint id) => All.FirstOrDefault(l => l.Id == id);

    /// <summary>
    /// Picks a default for a detected game: the OS display language if the game carries
    /// it, otherwise English if present, otherwise the first available entry.
    /// </summary>
    public static uint PreferForOs(IReadOnlyList<DetectedLanguage> available)
    {
        // A regional culture such as de-AT gives "de", which matches Code regardless of case.
        var culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        var byOs = available.FirstOrDefault(l => string.Equals(l.Code, culture, StringComparison.OrdinalIgnoreCase));
        if (byOs is not null) return byOs.Id;
        // The list must be non-empty; DetectFromIsoName never returns an empty one. ID 1 is
        // English.
        return available.FirstOrDefault(l => l.Id == 1)?.Id ?? available[0].Id;
    }
}
