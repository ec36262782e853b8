using System.Text.Json;

namespace Vallaria.LlmProxy.Contracts.Tests;

public class PolicyJsonTests
{
    private static WeeklyWindow Read(string json) => JsonSerializer.Deserialize<WeeklyWindow>(json, LlmProxyJson.Options)!;

    [Fact]
    public void DayNamesReadAnyWayAndWriteShort()
    {
        var window = Read("""{"days":["Mon","monday","MON"],"start":"09:00","end":"17:00"}""");

        Assert.Equal([DayOfWeek.Monday, DayOfWeek.Monday, DayOfWeek.Monday], window.Days);
        Assert.Contains("\"days\":[\"Mon\",\"Mon\",\"Mon\"]", JsonSerializer.Serialize(window, LlmProxyJson.Options));
        Assert.Throws<JsonException>(() => Read("""{"days":["1"],"start":"09:00","end":"17:00"}"""));
    }

    [Fact]
    public void TimesReadLooselyAndWriteHourMinute()
    {
        var window = Read("""{"days":[],"start":"9:00","end":"24:00"}""");

        Assert.Equal(new TimeOnly(9, 0), window.Start);
        Assert.Equal(TimeOnly.MinValue, window.End);
        Assert.Contains("\"start\":\"09:00\"", JsonSerializer.Serialize(window, LlmProxyJson.Options));
        Assert.Throws<JsonException>(() => Read("""{"days":[],"start":"25:00","end":"17:00"}"""));
    }

    [Fact]
    public void ModeIsWrittenLowercase()
    {
        var json = JsonSerializer.Serialize(new AvailabilityPolicy(PolicyMode.Window, []), LlmProxyJson.Options);

        Assert.Equal("""{"mode":"window","windows":[]}""", json);
    }

    [Fact]
    public void NullDaysReadAsEveryDay()
    {
        var policy = JsonSerializer.Deserialize<AvailabilityPolicy>(
            """{"mode":"window","windows":[{"days":null,"start":"22:00","end":"06:00"}]}""", LlmProxyJson.Options)!;

        Assert.Empty(policy.Windows[0].Days);
        var status = new AvailabilityCalculator().Evaluate(policy, new DateTimeOffset(2026, 12, 16, 23, 0, 0, TimeSpan.FromHours(1)));
        Assert.True(status.IsActive);
        Assert.Equal(new DateTimeOffset(2026, 12, 17, 6, 0, 0, TimeSpan.FromHours(1)), status.ActiveUntil);
    }
}
