/*
 * Request and reply records: a command with an optional end time and reason, answered by a success
 * flag, an optional error and an optional status.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts.Local;

public sealed record LocalRequest(
	string Command,
	DateTimeOffset? Until = null,
	string? Reason = null);

public sealed record LocalResponse(bool Ok, string? Error = null, LocalStatus? Status = null);
