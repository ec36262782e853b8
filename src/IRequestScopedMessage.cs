/*
 * Contract for messages that carry a request identifier string.
 */
namespace Vallaria.LlmProxy.Contracts;

public interface IRequestScopedMessage
{
    string RequestId { get; }
}
