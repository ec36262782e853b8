using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts.Local;

public sealed record LocalPause(string Reason, DateTimeOffset? Since, DateTimeOffset? Until, string By);
public sealed record LocalStatus(
	string AgentVersion,
	AgentReportedState State,
	string PauseReason,
	bool Connected,
	bool AcceptsRequests,
	int Busy,
	int Slots,
	LocalPause Pause,
	string? FatalError,
	DateTimeOffset? ActiveUntil);

/// <summary>
/// Resolves a policy's wall-clock bound to an absolute instant in the zone's LOCAL time.
///
/// "until: '22:30'" means 22:30 wall-clock in the client's zone -- not UTC, and not whatever
/// the agent's TimeZoneInfo happens to be, which is why the client supplies the zone.
/// </summary>
public static class PauseUntil
{
	public static DateTimeOffset Next(TimeOnly time, DateTimeOffset now, TimeZoneInfo zone)
	{
		// Only the local calendar date is kept; the clock time is added back per day, so the
		// result is wall-clock time in the zone.
		var local = TimeZoneInfo.ConvertTime(now, zone).Date;

		for(int d = 0; ; d++)
		{
			// Day 0 covers a time still ahead today; once it has passed, the next day is tried.
			// With now 23:00 and time 22:30, the result is 22:30 tomorrow.
			var at = local.AddDays(d).Add(time.ToTimeSpan());

			// 02:30 doesn't exist on spring-forward night
			while(zone.IsInvalidTime(at)) at = at.AddMinutes(1);

			// The offset is taken for the shifted local time itself, so a date across a DST change
			// gets that day's offset.
			var candidate = new DateTimeOffset(at, zone.GetUtcOffset(at));

			if(candidate > now) return candidate;
		}
	}
}
