namespace WarriorsLauncher.Models;

public enum GpuKind
{
    Unknown,
    Software,
    Integrated,
    Discrete,
}
