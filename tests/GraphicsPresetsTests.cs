using WarriorsLauncher.Models;
using WarriorsLauncher.Services;
using Xunit;

namespace WarriorsLauncher.Tests;

public sealed class GraphicsPresetsTests
{
    private const ulong GiB = 1024UL * 1024 * 1024;

    [Fact]
    public void EachPresetIsRecognisedAfterApplyAndAnEditMakesItCustom()
    {
        foreach (var kind in new[] { GraphicsPresetKind.Performance, GraphicsPresetKind.Balanced, GraphicsPresetKind.Quality })
        {
            var settings = new LauncherSettings();
            GraphicsPresets.Apply(settings, kind);
            Assert.Equal(kind, GraphicsPresets.DetectCurrent(settings));
            Assert.True(GpuDetectionResult.TryParsePreset(settings.GraphicsPreset.ToUpperInvariant(), out var parsed));
            Assert.Equal(kind, parsed);

            settings.Anisotropic = 2;
            Assert.Equal(GraphicsPresetKind.Custom, GraphicsPresets.DetectCurrent(settings));
        }

        var quality = new LauncherSettings();
        GraphicsPresets.Apply(quality, GraphicsPresetKind.Quality);
        Assert.Equal(("off", "native", 100u, 16u), (quality.Upscaler, quality.UpscaleQuality, quality.RenderPercent, quality.Anisotropic));
        GraphicsPresets.Apply(quality, GraphicsPresetKind.Custom);
        Assert.Equal(("quality", 16u), (quality.GraphicsPreset, quality.Anisotropic));
        Assert.False(GpuDetectionResult.TryParsePreset("ultra", out _));
    }

    [Fact]
    public void DiscreteAdapterWinsOverIntegratedWithMoreMemory()
    {
        var gpu = GpuDetect.Detect(new[]
        {
            new GpuAdapterInfo { Name = "Intel UHD", VendorId = 0x8086, Kind = GpuKind.Integrated, DedicatedVramBytes = 16 * GiB },
            new GpuAdapterInfo { Name = "GeForce", VendorId = 0x10DE, DeviceId = 0x2684, Kind = GpuKind.Discrete, DedicatedVramBytes = 6 * GiB },
        });

        Assert.True(gpu.Found);
        Assert.Equal(("GeForce", 6144ul, "mid", GraphicsPresetKind.Balanced), (gpu.DisplayName, gpu.VramMb, gpu.TierKey, gpu.Recommended));
        Assert.Equal("10DE:2684", gpu.AdapterId);
    }

    [Fact]
    public void TiersFollowKindAndMemory()
    {
        static (string, GraphicsPresetKind) One(GpuKind kind, ulong vram)
        {
            var gpu = GpuDetect.Detect(new[] { new GpuAdapterInfo { Name = "x", Kind = kind, DedicatedVramBytes = vram } });
            return (gpu.TierKey, gpu.Recommended);
        }

        Assert.Equal(("low", GraphicsPresetKind.Performance), One(GpuKind.Integrated, 16 * GiB));
        Assert.Equal(("low", GraphicsPresetKind.Performance), One(GpuKind.Discrete, 4 * GiB - 1));
        Assert.Equal(("mid", GraphicsPresetKind.Balanced), One(GpuKind.Unknown, 4 * GiB));
        Assert.Equal(("high", GraphicsPresetKind.Quality), One(GpuKind.Discrete, 8 * GiB));
    }

    [Fact]
    public void SoftwareAdaptersAreSkippedAndNoneRecommendsBalanced()
    {
        var basic = new GpuAdapterInfo { Name = "Microsoft Basic Render Driver", VendorId = 0x1414, Kind = GpuKind.Software, DedicatedVramBytes = 32 * GiB };
        var onlySoftware = GpuDetect.Detect(new[] { basic });
        var none = GpuDetect.Detect(Array.Empty<GpuAdapterInfo>());

        foreach (var gpu in new[] { onlySoftware, none, new GpuDetectionResult() })
        {
            Assert.False(gpu.Found);
            Assert.Equal(("", GraphicsPresetKind.Balanced), (gpu.TierKey, gpu.Recommended));
        }

        var withIntegrated = GpuDetect.Detect(new[] { basic, new GpuAdapterInfo { Name = "Iris", Kind = GpuKind.Integrated, DedicatedVramBytes = GiB } });
        Assert.Equal("Iris", withIntegrated.DisplayName);
    }

    [Fact]
    public void StoreDetectionRecordsTheAdapterAsRefreshGpuDetectionUsesIt()
    {
        var settings = new LauncherSettings();
        var found = GpuDetect.Detect(new[] { new GpuAdapterInfo { Name = "Radeon", VendorId = 0x1002, DeviceId = 0x73bf, Kind = GpuKind.Discrete, DedicatedVramBytes = 16 * GiB } });

        GraphicsPresets.StoreDetection(settings, found);
        Assert.Equal(("1002:73BF", GpuDetect.TierTableVersion), (settings.GpuId, settings.GpuTierTableVersion));

        GraphicsPresets.StoreDetection(settings, GpuDetect.Detect(Array.Empty<GpuAdapterInfo>()));
        Assert.Equal("", settings.GpuId);
    }
}
