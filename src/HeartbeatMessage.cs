using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Periodic agent → proxy status pulse. Cheap, mostly for GPU stats and queue depth — this is
/// what drives <see cref="AgentReportedState.Paused"/> transitions and lets the proxy detect a
/// wedged agent before a real call times out. The agent decides its reported <see cref="State"/>;
/// the proxy never overrides <see cref="AgentReportedState.Paused"/>.
/// </summary>
public sealed record HeartbeatMessage(
    AgentReportedState State,
    string? PauseReason,
    DateTimeOffset? ActiveUntil,
    IReadOnlyList<GpuInfo>? Gpu,
    IReadOnlyList<ModelInfo>? Models,
    double? TokensPerSecond) : AgentMessage;
