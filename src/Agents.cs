/*
 * Defines immutable records describing agents, pools, per-alias slot capacity and hourly slot
 * forecasts, plus the pool enum whose JSON form is set by attributes.
 */
using System.Text.Json.Serialization;
using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Snapshot of one agent whose nullable members, such as LastSeenAt or ReportedState, can be
/// absent.
/// </summary>
public sealed record AgentView(
    Guid Id,
    string Name,
    AgentPool Pool,
    IReadOnlyList<string> Tags,
    string Status,
    string State,
    AvailabilityPolicy Policy,
    DateTimeOffset CreatedAt,
    DateTimeOffset? LastSeenAt,
    string? AgentVersion,
    DesiredState Desired,
    AgentReportedState? ReportedState,
    string? PauseReason,
    DateTimeOffset? ActiveUntil,
    IReadOnlyList<ModelInfo> Models,
    IReadOnlyList<GpuInfo> Gpu,
    int InFlight);

public sealed record PoolAliasCapacity(string Alias, int Agents, int ActiveAgents, int FreeSlots, int TotalSlots);

public sealed record PoolView(
    AgentPool Pool,
    int Agents,
    int ConnectedAgents,
    int ActiveAgents,
    IReadOnlyList<PoolAliasCapacity> Aliases);

/// <summary>
/// Pool an agent serves, serialized as "shared" or "dedicated".
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<AgentPool>))]
public enum AgentPool
{
    /// <summary>
    /// The converter uses these names both when writing and when reading, so changing them changes
    /// the accepted JSON values.
    /// </summary>
    [JsonStringEnumMemberName("shared")] Shared,
    [JsonStringEnumMemberName("dedicated")] Dedicated,
}

/// <summary>
/// Slot count paired with the start of an hour.
/// </summary>
public sealed record ForecastEntry(DateTimeOffset HourStart, int Slots);
