using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Sent by the agent immediately after it connects. Carries identity, agent version, and a
/// hardware snapshot so the proxy can present the agent with useful information before any
/// work is requested. Also used to refresh model and hardware state mid-connection — sending
/// another Hello replaces the in-memory state for that agent.
/// </summary>
/// <param name="Protocol">Contract version. Bump on any breaking change to this contract.</param>
/// <param name="AgentId">Stable, host-generated identifier persisted across agent restarts.</param>
/// <param name="Signature">SHA-256 of <c>agentId || protocol || agentVersion || model-names</c>.
/// Same scheme as the chat pipeline signature (see backend agent-registry-contract.md §3.2).</param>
/// <param name="AgentVersion">Semver-ish string, separate from <see cref="Protocol"/>.</param>
public sealed record HelloMessage(
    int Protocol,
    Guid AgentId,
    string Signature,
    string? AgentVersion,
    HardwareInfo? Hardware,
    IReadOnlyList<ModelInfo>? Models) : AgentMessage;
