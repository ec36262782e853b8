using System.Text.Json;
using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// Non-streaming HTTP response from the host's local LLM, returned to the proxy.
/// The proxy forwards the status code and body verbatim to the original caller's consumer.
/// </summary>
/// <remarks>
/// <see cref="Body"/> is a <see cref="JsonElement"/>, so the body is carried as parsed JSON
/// without materializing it into <c>object?</c> or a <c>Dictionary</c>.
/// </remarks>
public sealed record ResponseMessage(string RequestId, int Status, JsonElement Body) : AgentMessage, IRequestScopedMessage;

/// <summary>
/// One SSE body chunk from the host's local LLM (streaming requests only). <see cref="Data"/> is the
/// raw SSE field-values for this event, concatenated with <c>\n</c> if multi-line, exactly as they
/// arrived on the wire. The proxy assembles client-side SSE frames by terminating each forwarded
/// event with a blank line.
/// </summary>
public sealed record ChunkMessage(string RequestId, string Data) : AgentMessage, IRequestScopedMessage;

/// <summary>
/// Terminal success marker for a streaming response — emitted after all <see cref="ChunkMessage"/>s
/// for the request, when the local LLM stream finished cleanly. <see cref="Usage"/> is the parsed
/// <c>usage</c> object from the final local-LLM chunk, or <c>null</c> if the agent was asked to skip
/// usage extraction on this request.
/// </summary>
public sealed record EndMessage(string RequestId, UsageInfo? Usage) : AgentMessage, IRequestScopedMessage;

/// <summary>
/// Failure terminator. Idempotent — emitted exactly once per request whether the failure happened
/// before the response headers were back (synchronous failure) or mid-stream after a
/// <see cref="ChunkMessage"/>. Streaming clients see this as an SSE error event followed by stream
/// close; non-streaming clients see this as HTTP <see cref="Status"/> with the message body.
/// </summary>
/// <param name="Status">HTTP status that best describes the failure. 502 for local-LLM network /
/// unreachable, 504 for local-LLM timeout, matching local-LLM status when it returned a non-2xx, etc.</param>
/// <param name="Retryable">Hint to the proxy for the §9.2 lifecycle. <c>true</c> means the
/// same call could plausibly succeed on retry (e.g. local LLM warm-up, transient network);
/// <c>false</c> means the call itself is doomed (malformed body, schema mismatch).</param>
public sealed record ErrorMessage(string RequestId, int Status, string Message, bool Retryable) : AgentMessage, IRequestScopedMessage;
