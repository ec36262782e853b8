using Vallaria.LlmProxy.Contracts.Local;

namespace Vallaria.LlmProxy.Contracts.Tests;

public class PauseTests
{
    private static readonly TimeZoneInfo Berlin = AvailabilityCalculator.Berlin;

    [Fact]
    public void NextGivesTodayWhileAheadElseTomorrow()
    {
        var now = new DateTimeOffset(2026, 12, 13, 20, 0, 0, TimeSpan.FromHours(1));

        Assert.Equal(new DateTimeOffset(2026, 12, 13, 22, 30, 0, TimeSpan.FromHours(1)), PauseUntil.Next(new TimeOnly(22, 30), now, Berlin));
        Assert.Equal(new DateTimeOffset(2026, 12, 14, 19, 0, 0, TimeSpan.FromHours(1)), PauseUntil.Next(new TimeOnly(19, 0), now, Berlin));
    }

    [Fact]
    public void NextInSpringForwardGapMovesToFirstValidMinute()
    {
        var now = new DateTimeOffset(2027, 3, 28, 1, 0, 0, TimeSpan.FromHours(1));

        var until = PauseUntil.Next(new TimeOnly(2, 15), now, Berlin);

        Assert.Equal(new DateTimeOffset(2027, 3, 28, 3, 0, 0, TimeSpan.FromHours(2)), until);
        Assert.Equal(TimeSpan.FromHours(2), until.Offset);
    }

    [Fact]
    public void NormalizeKeepsKnownReasonsOnly()
    {
        Assert.Equal("user", Messages.PauseReasons.Normalize("user"));
        Assert.Equal("other", Messages.PauseReasons.Normalize("overheated"));
        Assert.Equal("other", Messages.PauseReasons.Normalize("User"));
        Assert.Null(Messages.PauseReasons.Normalize(null));
    }
}
