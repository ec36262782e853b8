namespace Vallaria.LlmProxy.Contracts.Messages;

/// <summary>
/// Completion notification for one request, carrying its usage.
/// </summary>
public sealed record EndMessage(string RequestId, UsageInfo Usage) : AgentMessage, IRequestScopedMessage;
