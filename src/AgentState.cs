/*
 * Defines two enums carried in JSON as lowercase strings, not numbers: a requested state and a
 * reported state.
 */
using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts;

[JsonConverter(typeof(JsonStringEnumConverter<DesiredStateKind>))]
public enum DesiredStateKind
{
    /// <summary>
    /// The attributes fix the wire text, so renaming a member leaves the JSON unchanged.
    /// </summary>
    [JsonStringEnumMemberName("active")] Active,
    [JsonStringEnumMemberName("drain")] Drain,
    [JsonStringEnumMemberName("off")] Off,
}

[JsonConverter(typeof(JsonStringEnumConverter<AgentReportedState>))]
public enum AgentReportedState
{
    [JsonStringEnumMemberName("loading")] Loading,
    [JsonStringEnumMemberName("ready")] Ready,
    [JsonStringEnumMemberName("paused")] Paused,
}
