/*
 * Holds the shared System.Text.Json settings for AgentMessage wire messages. Options is built once
 * from Web defaults plus Apply and then frozen. Apply can also configure an options instance owned
 * by other code. Deserialize turns parse failures into null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Vallaria.LlmProxy.Contracts.Messages;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// JSON configuration for wire messages. Unknown properties are ignored (forward-compatible);
/// properties are camelCase.
/// </summary>
public static class LlmProxyJson
{
	public static JsonSerializerOptions Options { get; } = CreateOptions();

	public static JsonSerializerOptions CreateOptions()
	{
		var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
		Apply(options);
		// Freezing makes any later change to the shared instance throw InvalidOperationException.
		options.MakeReadOnly(true);
		return options;
	}

	public static void Apply(JsonSerializerOptions options)
	{
		options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
		options.PropertyNameCaseInsensitive = true;
		options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
		// Lets a polymorphic type discriminator appear after other properties instead of only
		// first.
		options.AllowOutOfOrderMetadataProperties = true;
	}

	public static string Serialize(AgentMessage message) => JsonSerializer.Serialize(message, Options);

	public static byte[] SerializeToUtf8(AgentMessage message)
		=> JsonSerializer.SerializeToUtf8Bytes(message, Options);

	/// <summary>
	/// Returns null for malformed, empty, or schema-invalid inputs.
	/// </summary>
	public static AgentMessage? Deserialize(ReadOnlySpan<byte> utf8Json)
	{
		try
		{
			// Empty or malformed input raises JsonException and becomes null, as does the JSON
			// literal null.
			return JsonSerializer.Deserialize<AgentMessage>(utf8Json, Options);
		}
		catch (JsonException)
		{
			return null;
		}
		catch (NotSupportedException)
		{
			return null;
		}
	}

	public static AgentMessage? Deserialize(string json) => Deserialize(System.Text.Encoding.UTF8.GetBytes(json));
}
