using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Serialized as "on", "window" or "off"; Window relies on a WeeklyWindow.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<PolicyMode>))]
public enum PolicyMode
{
    /// <summary>Intended load (agent may still defer on foreign GPU activity).</summary>
    [JsonStringEnumMemberName("on")] On,
    /// <summary>Load only inside weekly window.</summary>
    [JsonStringEnumMemberName("window")] Window,
    /// <summary>Never intended load.</summary>
    [JsonStringEnumMemberName("off")] Off,
}
