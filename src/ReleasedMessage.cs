namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Acknowledgement that the agent has stopped processing the request — emitted after the agent
/// cancels its outbound call,
/// typically in response to a proxy-side cancel (client disconnected, proxy timeout, dequeued).
/// Tells the proxy it can reuse the request id slot; without this, §9.2's "300 s after last
/// activity" rule is the only thing that frees the slot.
/// </summary>
public sealed record ReleasedMessage(string RequestId, string Reason) : AgentMessage, IRequestScopedMessage;
