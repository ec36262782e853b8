namespace Vallaria.LlmProxy.Contracts.Messages;

/// <summary>
/// Demand for a model alias, with a retry delay in seconds.
/// </summary>
public sealed record DemandMessage(string Alias, int RetryAfterSeconds) : AgentMessage;

/// <summary>
/// The order of members sets the numeric values when written as numbers; reordering changes the
/// wire values.
/// </summary>
public enum DesiredStateKind { Active, Draining, Inactive }

/// <summary>
/// Desired instance state with its active and drain deadlines.
/// </summary>
public sealed record DesiredMessage(
	DesiredStateKind State,
	DateTimeOffset? ActiveUntil,
	DateTimeOffset? DrainDeadline) : AgentMessage
{
	public DesiredState ToState() => new(State, ActiveUntil, DrainDeadline);

	public static DesiredMessage From(DesiredState state)
		=> new(state.State, state.ActiveUntil, state.DrainDeadline);
}

public sealed record DesiredState(
	DesiredStateKind State,
	DateTimeOffset? ActiveUntil = null,
	DateTimeOffset? DrainDeadline = null);
