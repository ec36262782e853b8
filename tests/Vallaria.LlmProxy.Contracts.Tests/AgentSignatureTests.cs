using System.Security.Cryptography;

namespace Vallaria.LlmProxy.Contracts.Tests;

public class AgentSignatureTests
{
    private static readonly Guid AgentId = Guid.NewGuid();

    [Fact]
    public void SignatureVerifiesForSameChallengeOnly()
    {
        using var key = AgentSignature.CreateKey();
        var publicKey = AgentSignature.ExportPublicKey(key);
        var nonce = AgentSignature.CreateNonce();
        var host = AgentSignature.HostOf(new Uri("https://proxy.example/"));
        var signature = AgentSignature.SignChallenge(key, nonce, AgentId, host);

        foreach (var named in new[] { "PROXY.EXAMPLE", "proxy.example.", "proxy.example:443" })
            Assert.True(AgentSignature.Verify(publicKey, nonce, AgentId, named, signature), named);
        Assert.False(AgentSignature.Verify(publicKey, AgentSignature.CreateNonce(), AgentId, host, signature));
        Assert.False(AgentSignature.Verify(publicKey, nonce, Guid.NewGuid(), host, signature));
        Assert.False(AgentSignature.Verify(publicKey, nonce, AgentId, "other.example", signature));
    }

    [Fact]
    public void BadInputGivesFalse()
    {
        using var key = AgentSignature.CreateKey();
        var publicKey = AgentSignature.ExportPublicKey(key);
        using var p384 = ECDsa.Create(ECCurve.NamedCurves.nistP384);
        var p384Key = Convert.ToBase64String(p384.ExportSubjectPublicKeyInfo());
        var nonce = AgentSignature.CreateNonce();
        var signature = AgentSignature.SignChallenge(key, nonce, AgentId, "proxy.example");

        Assert.False(AgentSignature.Verify("not base64!", nonce, AgentId, "proxy.example", signature));
        Assert.False(AgentSignature.Verify(p384Key, nonce, AgentId, "proxy.example", signature));
        Assert.False(AgentSignature.Verify(publicKey, nonce, AgentId, "proxy.example", "AAAA"));
        Assert.False(AgentSignature.Verify(publicKey, nonce, AgentId, "proxy.example", "not base64!"));
        Assert.True(AgentSignature.IsValidPublicKey(publicKey));
        Assert.False(AgentSignature.IsValidPublicKey("not base64!"));
        Assert.False(AgentSignature.IsValidPublicKey(p384Key));
    }

    [Fact]
    public void ImportedPrivateKeySignsForExportedPublicKey()
    {
        using var key = AgentSignature.CreateKey();
        using var imported = AgentSignature.ImportPrivateKey(AgentSignature.ExportPrivateKey(key));
        var signature = AgentSignature.SignChallenge(imported, "n", AgentId, "proxy.example");

        Assert.True(AgentSignature.Verify(AgentSignature.ExportPublicKey(key), "n", AgentId, "proxy.example", signature));
    }

    [Fact]
    public void HostOfKeepsPortAndBrackets()
    {
        Assert.Equal("proxy.example:8443", AgentSignature.HostOf(new Uri("https://Proxy.Example:8443/x")));
        Assert.Equal("[::1]:8443", AgentSignature.HostOf(new Uri("https://[::1]:8443/")));
    }

    [Fact]
    public void NonceIsFreshBase64Url()
    {
        var nonce = AgentSignature.CreateNonce();

        Assert.Matches("^[A-Za-z0-9_-]{43}$", nonce);
        Assert.NotEqual(nonce, AgentSignature.CreateNonce());
    }
}
