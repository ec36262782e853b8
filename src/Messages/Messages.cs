using System.Text.Json;
using System.Text.Json.Serialization;
using Vallaria.LlmProxy.Contracts.Availability;

namespace Vallaria.LlmProxy.Contracts.Messages;

/// <summary>
/// Gründe für einen Rückzug des Agenten. Unbekannte Texte werden beim Empfang als
/// <see cref="Other"/> behandelt, damit neuere Agenten einen älteren Dienst nicht als Protokollfehler stören.
/// </summary>
public static class PauseReasons
{
    /// <summary>
    /// Reason texts are matched case-sensitively by ordinal comparison, so "User" counts as unknown
    /// and becomes "other".
    /// </summary>
    public const string User = "user";
    public const string ForeignGpuProcess = "foreign-gpu-process";
    public const string ForeignGpuLoad = "foreign-gpu-load";
    public const string OnBattery = "on-battery";
    public const string BackendDown = "backend-down";
    public const string Shutdown = "shutdown";
    public const string Other = "other";

    /// <summary>
    /// Other is left out of the set because an unknown text maps to it anyway.
    /// </summary>
    private static readonly HashSet<string> Known = new(StringComparer.Ordinal)
    {
        User,
        ForeignGpuProcess,
        ForeignGpuLoad,
        OnBattery,
        BackendDown,
        Shutdown,
    };

    /// <summary>Bildet den empfangenen Text auf einen bekannten Grund ab oder auf <see cref="Other"/>.</summary>
    public static string? Normalize(string? reason) =>
        reason is null ? null : Known.Contains(reason) ? reason : Other;
}

/// <summary><c>welcome</c>: globales Servicetor, Richtlinie und Heartbeat-Intervall im Verbindungsaufbau.</summary>
public sealed record WelcomeMessage(DesiredState Desired, AvailabilityPolicy Policy, int HeartbeatSeconds) : AgentMessage;

/// <summary><c>request</c>: Anfrage an die angemeldete Instanz.</summary>
public sealed record RequestMessage(
    string RequestId, string Alias, string BackendModel,
    JsonElement Body, bool Stream, DateTimeOffset Deadline, long? TimeoutMs = null) : AgentMessage, IRequestScopedMessage;

/// <summary><c>response</c>: Antwort des Agenten (HTTP-Status plus Body nach Umbenennung auf dem Agenten).</summary>
public sealed record ResponseMessage(string RequestId, int Status, JsonElement Body) : AgentMessage, IRequestScopedMessage;

/// <summary><c>released</c>: der Agent ist aus der Bedienung zurückgetreten und räumt alles Eigene ab.</summary>
public sealed record ReleasedMessage(string RequestId, string Reason) : AgentMessage, IRequestScopedMessage;

/// <summary>Token-Verbrauch einer Anfrage.</summary>
public sealed record UsageInfo(int? PromptTokens, int? CompletionTokens, int? TotalTokens = null);
