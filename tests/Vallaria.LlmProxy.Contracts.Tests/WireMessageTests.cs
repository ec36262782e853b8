using System.Text.Json;
using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts.Tests;

public class WireMessageTests
{
    [Fact]
    public void EachKindRoundTripsWithTypeFirst()
    {
        var at = new DateTimeOffset(2026, 12, 13, 10, 0, 0, TimeSpan.Zero);
        var body = JsonDocument.Parse("""{"choices":[{"text":"hi"}]}""").RootElement;
        var gpu = new GpuInfo("RTX 4090", 24564, 1200, 7, 41, 88.5);
        var model = new ModelInfo("llama3:8b");
        var policy = new AvailabilityPolicy(PolicyMode.Window,
            [new WeeklyWindow([DayOfWeek.Monday], new TimeOnly(8, 0), new TimeOnly(18, 0))]);
        AgentMessage[] messages =
        [
            new HelloMessage(1, Guid.NewGuid(), "sig", "1.2.0", new HardwareInfo("linux", "gpu-box", 16, 65536, [gpu]), [model]),
            new HeartbeatMessage(AgentReportedState.Paused, PauseReasons.User, at, [gpu], [model], 42.5),
            new WelcomeMessage(new DesiredState(Messages.DesiredStateKind.Draining, at, at.AddMinutes(5)), policy, 30),
            new RequestMessage("r1", "chat", "llama3:8b", body, true, at, 60000),
            new ResponseMessage("r1", 200, body),
            new ChunkMessage("r1", "{\"delta\":\"hi\"}"),
            new EndMessage("r1", new UsageInfo(10, 20, 30)),
            new ErrorMessage("r1", 502, "backend down", true),
            new ReleasedMessage("r1", ReleaseReasons.Drain),
            new DemandMessage("chat", 15),
            new DesiredMessage(Messages.DesiredStateKind.Active, at, null),
        ];

        foreach (var message in messages)
        {
            var json = LlmProxyJson.Serialize(message);
            Assert.StartsWith("{\"type\":", json);
            var back = LlmProxyJson.Deserialize(json);
            Assert.IsType(message.GetType(), back);
            Assert.Equal(json, LlmProxyJson.Serialize(back!));
        }
    }

    [Fact]
    public void TypeAfterOtherPropertiesStillReads()
    {
        var message = LlmProxyJson.Deserialize("""{"requestId":"r7","data":"x","type":"chunk"}""");

        Assert.Equal(new ChunkMessage("r7", "x"), message);
    }

    [Fact]
    public void UnreadableInputGivesNull()
    {
        Assert.Null(LlmProxyJson.Deserialize("""{"type":"bogus","requestId":"r1"}"""));
        Assert.Null(LlmProxyJson.Deserialize("""{"requestId":"r1","data":"x"}"""));
        Assert.Null(LlmProxyJson.Deserialize("""{"type":"chunk","""));
        Assert.Null(LlmProxyJson.Deserialize("null"));
    }

    [Fact]
    public void EndWithoutUsageLeavesUsageOut()
    {
        var json = LlmProxyJson.Serialize(new EndMessage("r1", null));

        Assert.Equal("""{"type":"end","requestId":"r1"}""", json);
    }
}
