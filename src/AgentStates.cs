namespace Vallaria.LlmProxy.Contracts;

/// <summary>Wire-string constants for the agent's internal state machine (distinct from protocol structs).</summary>
public static class AgentStates
{
    /// <summary>
    /// Plain strings rather than an enum, so comparisons must match these exact lowercase values.
    /// </summary>
    public const string Offline = "offline";
    public const string Connected = "connected";
    public const string Active = "active";
    public const string Drain = "drain";
    public const string Revoked = "revoked";
}
