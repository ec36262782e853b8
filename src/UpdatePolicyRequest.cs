namespace Vallaria.LlmProxy.Contracts;

/// <summary>Partial policy update request.</summary>
public sealed record UpdatePolicyRequest(
    PolicyMode? Mode = null,
    IReadOnlyList<WeeklyWindow>? Windows = null,
    AgentPool? Pool = null,
    IReadOnlyList<string>? Tags = null);
