/*
 * Request and response records for enrollment: one pair creates a token, with optional name, pool,
 * tags and availability policy; the other presents a token, name and public key and returns an
 * agent id.
 */
using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>Agent enrollment: enrollment token plus the agent's public key.</summary>
public sealed record EnrollRequest(string Token, string Name, string PublicKey, HardwareInfo? Hardware = null);

public sealed record EnrollResponse(Guid AgentId);

public sealed record CreateEnrollmentRequest(
    string? Name = null,
    AgentPool? Pool = null,
    IReadOnlyList<string>? Tags = null,
    AvailabilityPolicy? Policy = null);

public sealed record CreateEnrollmentResponse(string Token, DateTimeOffset ExpiresAt);
