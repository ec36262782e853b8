using System.IO.Pipes;
using System.Text;
using Vallaria.LlmProxy.Contracts.Local;

namespace Vallaria.LlmProxy.Contracts.Tests;

public class LocalControlTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    private static async Task<LocalRequest?> ServeOnceAsync(NamedPipeServerStream server, LocalResponse response)
    {
        await server.WaitForConnectionAsync();
        var request = await LocalControlStream.ReadAsync<LocalRequest>(server, CancellationToken.None);
        if (request is not null)
            await LocalControlStream.WriteAsync(server, response, CancellationToken.None);
        return request;
    }

    private static NamedPipeServerStream NewServer(string name) =>
        new(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

    [Fact]
    public async Task SendAsyncExchangesOneLine()
    {
        var name = $"llmproxy-test-{Guid.NewGuid():N}";
        await using var server = NewServer(name);
        var served = ServeOnceAsync(server, new LocalResponse(false, "busy"));
        var request = new LocalRequest("pause", new DateTimeOffset(2026, 12, 13, 22, 30, 0, TimeSpan.FromHours(1)), PauseReasons.User);

        var response = await LocalControlClient.SendAsync(request, name, _ => true, Timeout, CancellationToken.None);

        Assert.Equal(new LocalResponse(false, "busy"), response);
        Assert.Equal(request, await served);
    }

    [Fact]
    public async Task UnverifiedServerGetsNothing()
    {
        var name = $"llmproxy-test-{Guid.NewGuid():N}";
        await using var server = NewServer(name);
        var served = ServeOnceAsync(server, new LocalResponse(true));

        await Assert.ThrowsAsync<IOException>(() =>
            LocalControlClient.SendAsync(new LocalRequest("status"), name, _ => false, Timeout, CancellationToken.None));
        Assert.Null(await served);
    }

    [Fact]
    public async Task WriteRefusesALineThatReadCouldNotHold()
    {
        // {"command":"…"} is 14 bytes around the command.
        using var fits = new MemoryStream();
        await LocalControlStream.WriteAsync(fits, new LocalRequest(new string('a', 16383 - 14)), CancellationToken.None);
        fits.Position = 0;
        using var tooLarge = new MemoryStream();

        Assert.Equal(16383 - 14, (await LocalControlStream.ReadAsync<LocalRequest>(fits, CancellationToken.None))!.Command.Length);
        await Assert.ThrowsAsync<InvalidDataException>(() =>
            LocalControlStream.WriteAsync(tooLarge, new LocalRequest(new string('a', 16384 - 14)), CancellationToken.None));
        Assert.Equal(0, tooLarge.Length);
    }

    [Fact]
    public async Task ReadGivesNullForUnusableInput()
    {
        var fullBufferOfJson = $"{{\"command\":\"{new string('a', 16384 - 14)}\"}}";
        foreach (var input in new[] { fullBufferOfJson, "", "not json\n" })
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(input));
            Assert.Null(await LocalControlStream.ReadAsync<LocalRequest>(stream, CancellationToken.None));
        }
    }

    [Fact]
    public async Task ReadStopsAtTheFirstNewline()
    {
        using var stream = new MemoryStream("{\"command\":\"status\"}\n{\"command\":\"resume\"}\n"u8.ToArray());

        Assert.Equal(new LocalRequest("status"), await LocalControlStream.ReadAsync<LocalRequest>(stream, CancellationToken.None));
    }
}
