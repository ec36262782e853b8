/*
 * Generates and serializes P-256 ECDSA keys (public as base64 SPKI, private as PKCS#8) and signs
 * or checks an enrollment challenge. The agent calls SignChallenge and the verifying side calls
 * Verify with the same nonce, agent id and host. Both build the signed bytes through
 * BuildChallengePayload, which normalizes the host, so the proof binds all three values. Verify
 * and IsValidPublicKey report malformed base64, unreadable keys and keys that are not 256-bit as
 * false instead of throwing.
 */
using System.Security.Cryptography;
using System.Text;

namespace Vallaria.LlmProxy.Contracts;

/// <summary>
/// ECDSA P-256 challenge/response for agent enrollment. The nonce signature proves possession of
/// the private key and ties the proof to the target server host.
/// </summary>
public static class AgentSignature
{
	/// <summary>
	/// Signatures are raw r||s, 64 bytes for P-256, not DER, so any other verifier must use the
	/// same format.
	/// </summary>
	private const DSASignatureFormat SignatureFormat = DSASignatureFormat.IeeeP1363FixedFieldConcatenation;

	public static ECDsa CreateKey() => ECDsa.Create(ECCurve.NamedCurves.nistP256);

	public static string ExportPublicKey(ECDsa key)
		=> Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());

	public static byte[] ExportPrivateKey(ECDsa key) => key.ExportPkcs8PrivateKey();

	public static ECDsa ImportPrivateKey(ReadOnlySpan<byte> pkcs8)
	{
		var key = ECDsa.Create();
		key.ImportPkcs8PrivateKey(pkcs8, out _);
		return key;
	}

	/// <summary>Normalized server host. IPv6 hosts keep brackets; default ports are omitted.</summary>
	public static string HostOf(Uri serverUri)
	{
		ArgumentNullException.ThrowIfNull(serverUri);
		var host = serverUri.IdnHost.ToLowerInvariant();
		// Brackets keep an IPv6 literal apart from the port suffix, e.g. ::1 on port 8443 becomes
		// [::1]:8443.
		if (serverUri.HostNameType == UriHostNameType.IPv6 && !host.StartsWith('[')) host = $"[{host}]";
		return serverUri.IsDefaultPort ? host : $"{host}:{serverUri.Port}";
	}

	public static string NormalizeHost(string host)
	{
		ArgumentNullException.ThrowIfNull(host);
		var value = host.Trim().ToLowerInvariant();
		// Only the :443 and :80 suffixes are stripped, whatever the scheme: " Example.COM:443 "
		// becomes example.com, but example.com:8443 is kept as is.
		if (value.EndsWith(":443", StringComparison.Ordinal)
			|| value.EndsWith(":80", StringComparison.Ordinal)) value = value[..value.LastIndexOf(':')];
		// Trimming the trailing dot after the port strip makes host.:443 and host compare equal.
		return value.TrimEnd('.');
	}

	public static byte[] BuildChallengePayload(string nonce, Guid agentId, string host)
		=> Encoding.UTF8.GetBytes($"{nonce}\n{agentId:D}\n{NormalizeHost(host)}");

	public static string SignChallenge(ECDsa privateKey, string nonce, Guid agentId, string host)
		=> Convert.ToBase64String(privateKey.SignData(
			BuildChallengePayload(nonce, agentId, host), HashAlgorithmName.SHA256, SignatureFormat));

	public static bool Verify(
		string publicKeySpkiBase64,
		string nonce,
		Guid agentId,
		string host,
		string signatureBase64)
	{
		try
		{
			using var key = ImportPublicKey(publicKeySpkiBase64);
			// Null means the key parsed but is not 256 bits.
			if (key is null) return false;
			var signature = Convert.FromBase64String(signatureBase64);
			return key.VerifyData(
				BuildChallengePayload(nonce, agentId, host), signature,
				HashAlgorithmName.SHA256, SignatureFormat);
		}
		catch (FormatException) { return false; }
		catch (CryptographicException) { return false; }
	}

	public static bool IsValidPublicKey(string publicKeySpkiBase64)
	{
		try
		{
			using var key = ImportPublicKey(publicKeySpkiBase64);
			return key is not null;
		}
		catch (FormatException) { return false; }
		catch (CryptographicException) { return false; }
	}

	public static string CreateNonce()
	{
		var bytes = RandomNumberGenerator.GetBytes(32);
		// 32 random bytes give 43 base64url characters with no padding.
		return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	private static ECDsa? ImportPublicKey(string publicKeySpkiBase64)
	{
		var key = ECDsa.Create();
		try
		{
			key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeySpkiBase64), out _);
		}
		catch
		{
			key.Dispose();
			throw;
		}

		// Only the key size is checked here, not the curve name.
		if (key.KeySize != 256)
		{
			key.Dispose();
			return null;
		}

		return key;
	}
}
