namespace Vallaria.LlmProxy.Contracts.Tests;

public class AvailabilityTests
{
    private static readonly TimeSpan Winter = TimeSpan.FromHours(1);
    private static readonly AvailabilityCalculator Calculator = new();

    private static AvailabilityPolicy Windows(params WeeklyWindow[] windows) => new(PolicyMode.Window, windows);

    private static WeeklyWindow Window(int startHour, int endHour, params DayOfWeek[] days) =>
        new(days, new TimeOnly(startHour, 0), new TimeOnly(endHour, 0));

    private static readonly AvailabilityPolicy Weekdays = Windows(Window(9, 17,
        DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday));

    [Fact]
    public void OnAndOffIgnoreTheClock()
    {
        var at = new DateTimeOffset(2026, 12, 16, 3, 0, 0, Winter);

        Assert.Equal(new AvailabilityStatus(true, null, null), Calculator.Evaluate(new AvailabilityPolicy(PolicyMode.On, []), at));
        Assert.Equal(new AvailabilityStatus(false, null, null), Calculator.Evaluate(new AvailabilityPolicy(PolicyMode.Off, []), at));
    }

    [Fact]
    public void WeekdayWindowInsideAndOutside()
    {
        var inside = Calculator.Evaluate(Weekdays, new DateTimeOffset(2026, 12, 16, 10, 0, 0, Winter));
        var outside = Calculator.Evaluate(Weekdays, new DateTimeOffset(2026, 12, 16, 18, 0, 0, Winter));

        Assert.Equal(new AvailabilityStatus(true,
            new DateTimeOffset(2026, 12, 16, 17, 0, 0, Winter),
            new DateTimeOffset(2026, 12, 17, 9, 0, 0, Winter)), inside);
        Assert.Equal(new AvailabilityStatus(false, null, new DateTimeOffset(2026, 12, 17, 9, 0, 0, Winter)), outside);
    }

    [Fact]
    public void OvernightWindowIsActiveFromTheDayBefore()
    {
        var status = Calculator.Evaluate(Windows(Window(22, 6, DayOfWeek.Monday)), new DateTimeOffset(2026, 12, 15, 5, 0, 0, Winter));

        Assert.True(status.IsActive);
        Assert.Equal(new DateTimeOffset(2026, 12, 15, 6, 0, 0, Winter), status.ActiveUntil);
    }

    [Fact]
    public void TouchingWindowsMerge()
    {
        var status = Calculator.Evaluate(Windows(Window(9, 13), Window(13, 17)), new DateTimeOffset(2026, 12, 16, 10, 0, 0, Winter));

        Assert.Equal(new DateTimeOffset(2026, 12, 16, 17, 0, 0, Winter), status.ActiveUntil);
    }

    [Fact]
    public void EveryDayAllDayHasNoEnd()
    {
        var status = Calculator.Evaluate(Windows(Window(0, 0)), new DateTimeOffset(2026, 12, 16, 10, 0, 0, Winter));

        Assert.Equal(new AvailabilityStatus(true, null, null), status);
    }

    [Fact]
    public void WindowInSpringForwardGapStartsAtThree()
    {
        var policy = Windows(new WeeklyWindow([DayOfWeek.Sunday], new TimeOnly(2, 30), new TimeOnly(5, 0)));

        var status = Calculator.Evaluate(policy, new DateTimeOffset(2027, 3, 28, 1, 0, 0, Winter));

        Assert.Equal(new DateTimeOffset(2027, 3, 28, 3, 0, 0, TimeSpan.FromHours(2)), status.NextWindowStart);
    }

    [Fact]
    public void CopyInAvailabilityNamespaceAgrees()
    {
        var at = new DateTimeOffset(2026, 12, 16, 10, 0, 0, Winter);

        Assert.Equal(Calculator.Evaluate(Weekdays, at), new Availability.AvailabilityCalculator().Evaluate(Weekdays, at));
    }
}
