using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>Whether an agent is currently willing to take a request.</summary>
public sealed record AvailabilityStatus(
    bool IsActive,
    DateTimeOffset? ActiveUntil,
    DateTimeOffset? NextWindowStart);

/// <summary>When an agent takes requests: always, never, or inside its weekly windows.</summary>
public sealed record AvailabilityPolicy(PolicyMode Mode, IReadOnlyList<WeeklyWindow> Windows);

/// <summary>
/// Evaluates weekly windows expressed in a single IANA time zone against
/// arbitrary instants. Evaluation is stateless.
/// </summary>
public sealed class AvailabilityCalculator
{
    /// <summary>Windows repeat weekly, so 8 days covers a full weekly cycle plus slack.</summary>
    private const int LookAheadDays = 8;
    /// <summary>
    /// Throws if the host has no time zone entry with this ID.
    /// </summary>
    public static TimeZoneInfo Berlin { get; } = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");

    public AvailabilityCalculator(TimeZoneInfo? timeZone = null) =>
        TimeZone = timeZone ?? Berlin;

    public TimeZoneInfo TimeZone { get; }

    public AvailabilityStatus Evaluate(AvailabilityPolicy policy, TimeProvider timeProvider) =>
        Evaluate(policy, timeProvider.GetUtcNow());

    public AvailabilityStatus Evaluate(AvailabilityPolicy policy, DateTimeOffset at)
    {
        ArgumentNullException.ThrowIfNull(policy);

        switch (policy.Mode)
        {
            case PolicyMode.On:
                return new AvailabilityStatus(true, null, null);
            case PolicyMode.Off:
                return new AvailabilityStatus(false, null, null);
            default:
                // Seven days after the instant: an active interval ending at or beyond this is
                // reported with no end, since weekly repetition keeps it open.
                var horizon = at.AddDays(7);
                var intervals = GetIntervals(policy, at);
                DateTimeOffset? activeUntil = null;
                DateTimeOffset? nextStart = null;
                var isActive = false;
                // Intervals are merged and sorted, so at most one contains the instant and the
                // first later start is the next window.
                foreach (var (start, end) in intervals)
                {
                    if (start <= at && at < end)
                    {
                        isActive = true;
                        // null when the window keeps recurring past the look-ahead horizon (effectively open-ended)
                        activeUntil = end < horizon ? end : null;
                    }
                    else if (start > at)
                    {
                        nextStart = start;
                        break;
                    }
                }

                // ActiveUntil is only reported while active; NextWindowStart may be set either
                // way.
                return new AvailabilityStatus(isActive, isActive ? activeUntil : null, nextStart);
        }
    }

    /// <summary>
    /// Windows falling within the look-ahead horizon starting at the given
    /// instant, in UTC and sorted by start. Overlapping or touching windows
    /// are merged into a single interval.
    /// </summary>
    public IReadOnlyList<(DateTimeOffset Start, DateTimeOffset End)> GetIntervals(AvailabilityPolicy policy, DateTimeOffset around)
    {
        if (policy.Mode != PolicyMode.Window || policy.Windows.Count == 0)
            return Array.Empty<(DateTimeOffset, DateTimeOffset)>();

        var startDate = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(around, TimeZone).DateTime);
        var intervals = new List<(DateTimeOffset Start, DateTimeOffset End)>();

        // Starts one local day early so a window that began yesterday and runs past midnight still
        // covers the evaluated instant; ends eight days out to span every weekday plus slack.
        for (var offset = -1; offset <= LookAheadDays; offset++)
        {
            var date = startDate.AddDays(offset);
            foreach (var window in policy.Windows)
            {
                // An empty Days list means the window applies on every weekday.
                if (window.Days.Count > 0 && !window.Days.Contains(date.DayOfWeek))
                    continue;

                // End at or before Start means the window crosses midnight, e.g. 22:00 to 06:00
                // ends on the next date; equal times give a full 24 hours.
                var endDate = window.End <= window.Start ? date.AddDays(1) : date;
                var startUtc = ToUtc(date.ToDateTime(window.Start));
                var endUtc = ToUtc(endDate.ToDateTime(window.End));
                if (endUtc > startUtc)
                    intervals.Add((startUtc, endUtc));
            }
        }

        intervals.Sort((a, b) => a.Start.CompareTo(b.Start));

        var merged = new List<(DateTimeOffset Start, DateTimeOffset End)>();
        foreach (var interval in intervals)
        {
            // Touching intervals merge too, so 20:00 to 24:00 and 00:00 to 06:00 become one span.
            if (merged.Count > 0 && interval.Start <= merged[^1].End)
            {
                var last = merged[^1];
                merged[^1] = (last.Start, interval.End > last.End ? interval.End : last.End);
            }
            else
            {
                merged.Add(interval);
            }
        }

        return merged;
    }

    public bool IsActiveAt(AvailabilityPolicy policy, DateTimeOffset at) => Evaluate(policy, at).IsActive;

    /// <summary>
    /// Local wall-clock to UTC, stepping forward over DST spring-forward gaps.
    /// Ambiguity (autumn overlap) is accepted.
    /// </summary>
    private DateTimeOffset ToUtc(DateTime local)
    {
        // Kind must be Unspecified so the conversion reads the value as wall-clock time in this
        // zone.
        local = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
        // Spring-forward times do not exist locally; stepping 30 minutes at a time lands on the
        // first valid time after the gap.
        while (TimeZone.IsInvalidTime(local))
            local = local.AddMinutes(30);
        return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(local, TimeZone), TimeSpan.Zero);
    }
}
