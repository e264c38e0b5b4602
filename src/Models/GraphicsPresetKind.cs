namespace WarriorsLauncher.Models;

/// <summary>The entries of the Video tab's preset combo; Custom is any other mix of values.</summary>
public enum GraphicsPresetKind
{
    Performance,
    Balanced,
    Quality,
    Custom,
}
