// Plays the client, the daemon and the central server through the contract library.
using System;
using com.peldavik.fp.Contract;
using com.peldavik.fp.Contract.Event;
using Newtonsoft.Json;

// Client: builds a status and a crash notification and sends them as JSON.
var status = StatusEventRequest.CreateEmptyOne();
// CreateEmptyOne returns an envelope whose Body.Context already exists, so its fields can be set
// directly.
status.Body.Context.ClientUniqueId = "client-001";
// The context stores the enum's description text, not the enum value.
status.Body.Context.TaxDevice = DeviceType.HX.ToDescriptionString();
status.Body.Context.Status = ClientStatus.Working.ToDescriptionString();

var crash = CrashEventRequest.CreateEmptyOne();
crash.Body.Context.ClientUniqueId = "client-001";
crash.Body.Context.TaxDevice = DeviceType.HX.ToDescriptionString();
crash.Body.Context.ExceptionStackStr = "at Invoice.Print()";
crash.Body.Context.CurrentProcessId = 4242;

var statusJson = JsonConvert.SerializeObject(status);
var crashJson = JsonConvert.SerializeObject(crash);
Console.WriteLine("client -> daemon: " + statusJson);
Console.WriteLine("client -> daemon: " + crashJson);

// Daemon: one handler per message type, resolved by the incoming message's type.
var registry = new HandlerRegistry();
// Handlers are keyed by the closed message type; registering the same type twice throws
// ArgumentException.
registry.Register<RequestMsg<StatusContext>, StatusHandler>();
registry.Register<RequestMsg<CrashContext>, CrashHandler>();

// JSON does not carry the message type, so each message must be deserialized into the matching
// RequestMsg type. The array is typed as object, so dispatch must use the runtime type.
object[] received =
{
    JsonConvert.DeserializeObject<RequestMsg<StatusContext>>(statusJson),
    JsonConvert.DeserializeObject<RequestMsg<CrashContext>>(crashJson)
};
foreach (var msg in received)
{
    // Each Resolve call builds a new handler. A type with no registration gets a
    // DefaultMessageHandler, which traces an error instead of throwing.
    registry.Resolve(msg.GetType()).Execute(msg);
}

// Central: asks the daemon for its environment; the daemon answers.
var fetch = FetchEnvCommandRequest.CreateEmptyOne();
fetch.Body.Context.AdminSocketId = "admin-socket-7";
var fetchJson = JsonConvert.SerializeObject(fetch);
Console.WriteLine("central -> daemon: " + fetchJson);

var fetchReceived = JsonConvert.DeserializeObject<RequestMsg<CentralCommandContext>>(fetchJson);
var response = FetchEnvCommandResponse.CreateEmptyOne();
response.Body.Context.Code = "0";
response.Body.Context.Description = "environment of " + fetchReceived.Body.Context.AdminSocketId;
// Data is a single string, so the environment details are packed into it as "key=value" pairs
// joined with "; ".
response.Body.Context.Data = "os=" + Environment.OSVersion + "; clr=" + Environment.Version;
Console.WriteLine("daemon -> central: " + JsonConvert.SerializeObject(response));

/// <summary>
/// The registry creates these handlers, and each overrides the typed Execute for its own message
/// type.
/// </summary>
class StatusHandler : MessageHandler<RequestMsg<StatusContext>>
{
    public override void Execute(RequestMsg<StatusContext> message)
    {
        Console.WriteLine($"daemon: {message.Body.Action} {message.Id} status={message.Body.Context.Status}");
    }
}

class CrashHandler : MessageHandler<RequestMsg<CrashContext>>
{
    public override void Execute(RequestMsg<CrashContext> message)
    {
        Console.WriteLine($"daemon: {message.Body.Action} {message.Id} pid={message.Body.Context.CurrentProcessId} stack={message.Body.Context.ExceptionStackStr}");
    }
}
