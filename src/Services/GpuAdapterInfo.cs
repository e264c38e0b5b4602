/*
 * Immutable record describing one graphics adapter by name, vendor and device ids, dedicated
 * memory bytes and GpuKind.
 */
using WarriorsLauncher.Models;

namespace WarriorsLauncher.Services;

public sealed record GpuAdapterInfo
{
    public string Name { get; init; } = "";

    public uint VendorId { get; init; }
    public uint DeviceId { get; init; }
    public ulong DedicatedVramBytes { get; init; }
    public GpuKind Kind { get; init; }
}
