/*
 * Error reply bound to one request id, carrying status, message text and a Retryable flag.
 */
namespace Vallaria.LlmProxy.Contracts.Messages;

public sealed record ErrorMessage(string RequestId, int Status, string Message, bool Retryable) : AgentMessage, IRequestScopedMessage;
