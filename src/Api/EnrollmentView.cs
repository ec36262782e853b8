/*
 * Immutable value-equality record holding an enrollment's identity, optional pool, origin, creator
 * and lifetime.
 */
namespace Vallaria.LlmProxy.Contracts.Api;

public sealed record EnrollmentView(
    Guid Id,
    string Name,
    AgentPool? Pool,
    string Origin,
    string CreatedBy,
    DateTimeOffset CreatedAt,
    DateTimeOffset ExpiresAt);
