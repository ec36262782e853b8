/*
 * Records describing a host's hardware, its GPUs and the models it serves; every hardware field
 * defaults to null, so partial reports stay valid.
 */
namespace Vallaria.LlmProxy.Contracts.Messages;

public sealed record HardwareInfo(
    string? Os = null,
    string? Hostname = null,
    int? CpuCores = null,
    long? MemoryMb = null,
    IReadOnlyList<GpuInfo>? Gpus = null);

/// <summary>
/// Only Name is required; each reading can be omitted independently.
/// </summary>
public sealed record GpuInfo(
    string Name,
    int? MemTotalMb = null,
    int? MemUsedMb = null,
    int? UtilPct = null,
    int? TempC = null,
    double? PowerW = null);

/// <summary>A model the agent serves, by name.</summary>
public sealed record ModelInfo(string Name);
