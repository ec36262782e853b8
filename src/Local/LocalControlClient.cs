using System.IO.Pipes;
using System.Security.Principal;
using System.Text.Json;

namespace Vallaria.LlmProxy.Contracts.Local;

/// <summary>
/// Einmalige kurze Anfrage an den Agenten-Dienst: öffnen, eine Zeile senden, eine Zeile lesen, schließen.
/// Daemon und Tray-App teilen diesen einen Weg (Dienstvertrag).
/// </summary>
public static class LocalControlClient
{
    public static async Task<LocalResponse> SendAsync(LocalRequest request, string pipeName,
        Func<NamedPipeClientStream, bool>? verifyServer, TimeSpan timeout, CancellationToken ct)
    {
        // One linked token bounds connect, write and read together, so the timeout is a total
        // budget and not a per-step limit.
        using var deadline = CancellationTokenSource.CreateLinkedTokenSource(ct);
        deadline.CancelAfter(timeout);
        await using var pipe = new NamedPipeClientStream(
            ".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.Identification);
        await pipe.ConnectAsync(deadline.Token);
        // The check runs before anything is written, so the request never reaches an unverified
        // server.
        if (verifyServer is not null && !verifyServer(pipe))
        {
            // Ein fremder Prozess besetzt den Pipe-Namen: weder dessen Zustand zählen noch ein Start melden.
            throw new IOException($"Die Pipe {pipeName} gehört nicht zum Agent-Dienst.");
        }
        await LocalControlStream.WriteAsync(pipe, request, deadline.Token);
        return await LocalControlStream.ReadAsync<LocalResponse>(pipe, deadline.Token)
            ?? throw new IOException("Keine gültige Antwort vom Agent-Dienst.");
    }
}

/// <summary>Laufender Zeilenaustausch für langlebige Verbindungen (Eingangsschlange, Antwortbrücken).</summary>
public static class LocalControlStream
{
    private const int MaxMessageBytes = 16384;

    private static readonly byte[] NewLine = "\n"u8.ToArray();

    public static async Task WriteAsync<T>(Stream stream, T value, CancellationToken ct)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(value, LlmProxyJson.Options);
        // The limit is exclusive so the message plus its newline fits the reader's buffer: 16383
        // bytes plus one newline byte fill 16384 exactly, while 16384 bytes would leave the reader
        // without a line end.
        if (bytes.Length >= MaxMessageBytes)
        {
            throw new InvalidDataException($"Nachricht zu groß ({bytes.Length} Bytes)");
        }
        await stream.WriteAsync(bytes, ct);
        await stream.WriteAsync(NewLine, ct);
        await stream.FlushAsync(ct);
    }

    /// <returns>null ohne Daten, wenn der Puffer ohne Zeilenende voll läuft oder wenn die Zeile kein gültiges JSON ist</returns>
    public static async Task<T?> ReadAsync<T>(Stream stream, CancellationToken ct) where T : class
    {
        var buffer = new byte[MaxMessageBytes];
        var length = 0;
        do
        {
            var read = await stream.ReadAsync(buffer.AsMemory(length), ct);
            if (read == 0)
            {
                break;
            }
            // Only the freshly read range is searched, so earlier bytes are not scanned twice.
            var newline = Array.IndexOf(buffer, (byte)'\n', length, read);
            length += read;
            if (newline >= 0)
            {
                // Nachfolgende Bytes einer konformen Pipe gehen nicht in die empfangene Nachricht ein
                length = newline;
                break;
            }
        } while (length < buffer.Length);
        // A full buffer means no line end arrived within the limit, and that partial data is
        // discarded.
        if (length == buffer.Length)
        {
            return null;
        }
        // This covers both a stream that closed before any data arrived and an empty line.
        if (length == 0)
        {
            return null;
        }
        try
        {
            return JsonSerializer.Deserialize<T>(buffer.AsSpan(0, length), LlmProxyJson.Options);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
