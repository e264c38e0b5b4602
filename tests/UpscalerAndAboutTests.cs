/*
 * Checks the text of the upscaler runtime status against a temporary port folder, the credits
 * falling back to built-in English, and the title clip frames embedded in the assembly.
 */
using WarriorsLauncher.Services;
using Xunit;

namespace WarriorsLauncher.Tests;

/// <summary>The Advanced tab's runtime status, About's credits and the Home clip's frames.</summary>
public sealed class UpscalerAndAboutTests
{
    [Fact]
    public void DescribeNamesEachRuntimeDllAndWhetherItIsThere()
    {
        using var project = new TempProject();
        Directory.CreateDirectory(project.Port);
        File.WriteAllText(Path.Combine(project.Port, "nvngx_dlss.dll"), "");

        var lines = UpscalerStatus.Describe(project.Port).Split(Environment.NewLine);

        Assert.Equal(5, lines.Length);
        Assert.Contains("FSR 1.0", lines[0]);
        Assert.Equal("NVIDIA DLSS (nvngx_dlss.dll): found", lines[2]);
        Assert.All(new[] { lines[1], lines[3], lines[4] }, l => Assert.EndsWith(": missing", l));
        Assert.Contains("amd_fidelityfx_dx12.dll", lines[1]);
        Assert.Contains("libxess.dll", lines[4]);

        // A port folder that does not exist gives a single line saying "not found", instead of one
        // line per DLL.
        string missing = UpscalerStatus.Describe(Path.Combine(project.Root, "nowhere"));
        Assert.DoesNotContain(Environment.NewLine, missing);
        Assert.Contains("not found", missing);
    }

    [Fact]
    public void CreditsFallBackToTheBuiltInEnglishText()
    {
        string english = CreditsVault.BodyFor(null);

        Assert.Contains("EUR bring-up", english);
        // A null locale and "it" both give the built-in English body.
        Assert.Equal(english, CreditsVault.BodyFor("it"));
        // LoadedOk stays false because no credits are loaded here.
        Assert.False(CreditsVault.LoadedOk);
    }

    [Fact]
    public void TitleClipFramesAreEmbeddedInNameOrder()
    {
        // Names are filtered by prefix and sorted ordinally, so frame0 comes before frame1.
        var names = typeof(TitleBgVault).Assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith("WarriorsLauncher.Assets.title.", StringComparison.Ordinal))
            .Order(StringComparer.Ordinal);
        Assert.Equal(new[] { "WarriorsLauncher.Assets.title.frame0.png", "WarriorsLauncher.Assets.title.frame1.png" }, names);
    }
}
