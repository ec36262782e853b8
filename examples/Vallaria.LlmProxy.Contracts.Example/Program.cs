using System.IO.Pipes;
using System.Text.Json;
using Vallaria.LlmProxy.Contracts;
using Vallaria.LlmProxy.Contracts.Local;
using Vallaria.LlmProxy.Contracts.Messages;
using PauseReasons = Vallaria.LlmProxy.Contracts.Messages.PauseReasons;

// 1. Enrollment: the agent signs the proxy's nonce; the proxy checks it with the agent's public key.
using var key = AgentSignature.CreateKey();
var agentId = Guid.NewGuid();
var nonce = AgentSignature.CreateNonce();
var host = AgentSignature.HostOf(new Uri("https://proxy.invalid/"));
var signature = AgentSignature.SignChallenge(key, nonce, agentId, host);
var verified = AgentSignature.Verify(AgentSignature.ExportPublicKey(key), nonce, agentId, host, signature);
Console.WriteLine($"Enrollment proof for {host} verified: {verified}");

// 2. Wire: the hello an agent sends after connecting, read back as the proxy reads it.
var hello = new HelloMessage(
    Protocol: 1,
    AgentId: agentId,
    Signature: "example",
    AgentVersion: "1.0.0",
    Hardware: new HardwareInfo("linux", Environment.MachineName, Environment.ProcessorCount, 32768,
        [new GpuInfo("RTX 4090", MemTotalMb: 24564)]),
    Models: [new ModelInfo("llama3:8b")]);
var json = LlmProxyJson.Serialize(hello);
Console.WriteLine(json);
Console.WriteLine($"Read back as: {LlmProxyJson.Deserialize(json)?.GetType().Name}");

// 3. Availability: Monday to Friday, 08:00 to 18:00 Berlin time.
var policy = new AvailabilityPolicy(PolicyMode.Window,
[
    new WeeklyWindow(
        [DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday],
        new TimeOnly(8, 0), new TimeOnly(18, 0)),
]);
Console.WriteLine(JsonSerializer.Serialize(policy, LlmProxyJson.Options));
var now = DateTimeOffset.Now;
Console.WriteLine(new AvailabilityCalculator().Evaluate(policy, now));

// 4. Local control: the agent service answers the tray app's pause request over a named pipe.
var pipeName = $"llmproxy-example-{Environment.ProcessId}";
await using var server = new NamedPipeServerStream(
    pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
var service = Task.Run(async () =>
{
    await server.WaitForConnectionAsync();
    var request = await LocalControlStream.ReadAsync<LocalRequest>(server, CancellationToken.None);
    await LocalControlStream.WriteAsync(server, new LocalResponse(true), CancellationToken.None);
    return request;
});
var pause = new LocalRequest(
    "pause", PauseUntil.Next(new TimeOnly(22, 30), now, AvailabilityCalculator.Berlin), PauseReasons.User);
var response = await LocalControlClient.SendAsync(
    pause, pipeName, verifyServer: null, TimeSpan.FromSeconds(5), CancellationToken.None);
Console.WriteLine($"Service received: {await service}");
Console.WriteLine($"Tray app got: {response}");
