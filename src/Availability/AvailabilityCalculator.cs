using System.Collections.Generic;
using System.Linq;

using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts.Availability;

/// <summary>
/// Interprets an AvailabilityPolicy: when the proxy may use the agent's MCP quota.
/// Pure and deterministic -- no network, no wall clock (the time is passed in).
/// </summary>
public sealed class AvailabilityCalculator
{
	/// <summary>
	/// Default reference zone; a zone passed to the constructor overrides it.
	/// </summary>
	public static TimeZoneInfo Berlin { get; } = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");

	// Number of days scanned ahead of the evaluated instant.
	private const int LookAheadDays = 8;

	public AvailabilityCalculator(TimeZoneInfo? timeZone = null) => TimeZone = timeZone ?? Berlin;

	public TimeZoneInfo TimeZone { get; }

	public AvailabilityStatus Evaluate(AvailabilityPolicy policy, TimeProvider timeProvider) =>
		Evaluate(policy, timeProvider.GetUtcNow());

	public AvailabilityStatus Evaluate(AvailabilityPolicy policy, DateTimeOffset at)
	{
		ArgumentNullException.ThrowIfNull(policy);

		switch(policy.Mode)
		{
			case PolicyMode.On:  return new AvailabilityStatus(true,  null, null);
			case PolicyMode.Off: return new AvailabilityStatus(false, null, null);
		}

		// With LookAheadDays 8 the horizon is 7 days after the evaluated instant; ends at or
		// beyond it are not reported.
		var until = at.AddDays(LookAheadDays - 1);
		var intervals = GetIntervals(policy, at);

		DateTimeOffset? activeUntil = null;
		DateTimeOffset? nextStart = null;
		bool active = false;

		foreach(var (start, end) in intervals)
		{
			if(start <= at && at < end)
			{
				active = true;
				// Only the future is interesting, and only up to the look-ahead. Announcing
				// a boundary weeks away ("active until 2027") would be noise -- the boundary
				// gets re-announced as soon as it nears.
				activeUntil = end < until ? end : null;
			}
			else if(start > at)
			{
				// Intervals are sorted and merged, so the first one starting after the instant is
				// the next start and the scan can stop.
				nextStart = start;
				break;
			}
		}

		// ActiveUntil is reported only while active; NextStart can be set either way.
		return new AvailabilityStatus(active, active ? activeUntil : null, nextStart);
	}

	/// <summary>
	/// All window intervals overlapping the look-ahead horizon, absolute and <b>merged</b>:
	/// 09-13 + 13-17 is one interval 09-17, so the state never flaps at midday.
	/// </summary>
	public IReadOnlyList<(DateTimeOffset Start, DateTimeOffset End)> GetIntervals(
		AvailabilityPolicy policy, DateTimeOffset around)
	{
		if(policy.Mode != PolicyMode.Window || policy.Windows.Count == 0)
			return [];

		var localDate = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(around, TimeZone).DateTime);

		var raw = new List<(DateTimeOffset Start, DateTimeOffset End)>();

		// One day of slack on each side: a 22:00-06:00 window is anchored on its starting
		// day, and the day before that one can still end after "now".
		for(int offset = -1; offset <= LookAheadDays; offset++)
		{
			var date = localDate.AddDays(offset);

			foreach(var window in policy.Windows)
			{
				// An empty Days list means the window applies every day of the week.
				if(window.Days.Count > 0 && !window.Days.Contains(date.DayOfWeek)) continue;

				// Overnight windows end on the following day.
				var endDate = window.End <= window.Start ? date.AddDays(1) : date;

				var start = ToUtc(date.ToDateTime(window.Start));
				var end = ToUtc(endDate.ToDateTime(window.End));

				// Drops intervals that collapse to nothing after conversion, such as equal start
				// and end pushed across a DST gap.
				if(end > start) raw.Add((start, end));
			}
		}

		raw.Sort((a, b) => a.Start.CompareTo(b.Start));

		var merged = new List<(DateTimeOffset Start, DateTimeOffset End)>();

		foreach(var interval in raw)
		{
			// Touching intervals merge too (start equal to the previous end), which keeps 09-13
			// and 13-17 as one.
			if(merged.Count > 0 && interval.Start <= merged[^1].End)
			{
				var last = merged[^1];
				// An interval contained in the previous one must not shorten it, so the later end
				// wins.
				merged[^1] = (last.Start, interval.End > last.End ? interval.End : last.End);
			} else
				merged.Add(interval);
		}

		return merged;
	}

	public bool IsActiveAt(AvailabilityPolicy policy, DateTimeOffset at) =>
		Evaluate(policy, at).IsActive;

	/// <summary>
	/// Local wall-clock to an absolute instant. A wall-clock time that does not exist on
	/// spring-forward night is pushed forward in half-hour steps until it is valid.
	/// </summary>
	private DateTimeOffset ToUtc(DateTime local)
	{
		// ConvertTimeToUtc with a source zone rejects a Local or Utc kind that does not match it;
		// Unspecified makes the value read as wall-clock time in TimeZone.
		local = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);

		// 02:30 does not exist on spring-forward night -> 03:00.
		while(TimeZone.IsInvalidTime(local))
			local = local.AddMinutes(30);

		return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(local, TimeZone));
	}
}
