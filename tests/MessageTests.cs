/*
 * Tests the message wire format produced by the contract factories. Each test fills a message made
 * by CreateEmptyOne, then either round-trips it through Json.NET into the generic RequestMsg type
 * a receiver would use, or parses the JSON into a JObject to check the raw keys. Together they fix
 * the route (type, source, destination), the action name, the context fields, snake_case key names
 * and order, fresh ids, and enum description text.
 */
using System;
using System.Linq;
using com.peldavik.fp.Contract;
using com.peldavik.fp.Contract.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace com.peldavik.fp.Contract.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Serializing and deserializing into T drops anything the contract types do not map, so a
        /// field that is renamed or not serialized shows up as a failed equality.
        /// </summary>
        private static T RoundTrip<T>(object message)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(message));
        }

        [Fact]
        public void CrashNotificationTravelsFromClientToDaemon()
        {
            var crash = CrashEventRequest.CreateEmptyOne();
            crash.Body.Context.ExceptionStackStr = "at Invoice.Print()";
            crash.Body.Context.CurrentProcessId = 4242;
            // An IntPtr field is also expected to come back with the same value, 0x1234.
            crash.Body.Context.ExceptionPtr = new IntPtr(0x1234);
            crash.Body.Context.ClientUniqueId = "client-1";

            var received = RoundTrip<RequestMsg<CrashContext>>(crash);

            // One tuple compare checks the whole route and the action in a single assert.
            Assert.Equal(("request", "client", "daemon", "notify-crash"),
                (received.Type, received.Source, received.Destination, received.Body.Action));
            Assert.Equal("at Invoice.Print()", received.Body.Context.ExceptionStackStr);
            // The u suffix is needed because CurrentProcessId is compared as an unsigned value.
            Assert.Equal(4242u, received.Body.Context.CurrentProcessId);
            Assert.Equal(new IntPtr(0x1234), received.Body.Context.ExceptionPtr);
            Assert.Equal("client-1", received.Body.Context.ClientUniqueId);
        }

        [Fact]
        public void ErrorReportTakesTheDefaultClientToDaemonRoute()
        {
            var error = ErrorEventRequest.CreateEmptyOne();
            error.Body.Context.LogLine = "ERROR printer offline";

            var received = RoundTrip<RequestMsg<ErrorContext>>(error);

            // The error factory needs no route settings; the message goes client to daemon as
            // built.
            Assert.Equal(("client", "daemon", "notify-log"), (received.Source, received.Destination, received.Body.Action));
            Assert.Equal("ERROR printer offline", received.Body.Context.LogLine);
        }

        [Fact]
        public void StatusNotificationCarriesItsStatusText()
        {
            var status = StatusEventRequest.CreateEmptyOne();
            status.Body.Context.Status = ClientStatus.Working.ToDescriptionString();

            var received = RoundTrip<RequestMsg<StatusContext>>(status);

            Assert.Equal("notify-status", received.Body.Action);
            // The context carries the full description string of the enum member, not its name
            // alone.
            Assert.Equal("Working-发票助手服务已启动", received.Body.Context.Status);
        }

        [Fact]
        public void FetchEnvironmentRequestGoesFromCentralToDaemon()
        {
            var request = FetchEnvCommandRequest.CreateEmptyOne();
            request.Body.Context.AdminSocketId = "socket-9";

            // A JObject is read here in place of the typed classes, so the assert tests the actual
            // JSON key names the central server will see.
            var json = JObject.Parse(JsonConvert.SerializeObject(request));

            // Commands use the "fp." action style, while client events use "notify-" names.
            Assert.Equal(("request", "central", "daemon", "fp.FetchEnvironment"),
                ((string)json["msg_type"], (string)json["msg_src"], (string)json["msg_dest"], (string)json["msg_body"]["action"]));
            Assert.Equal("socket-9", (string)json["msg_body"]["context"]["admin_socket_id"]);
        }

        [Fact]
        public void FetchEnvironmentResponseGoesFromDaemonToCentral()
        {
            var json = JObject.Parse(JsonConvert.SerializeObject(FetchEnvCommandResponse.CreateEmptyOne()));

            Assert.Equal(("response", "daemon", "central"),
                ((string)json["msg_type"], (string)json["msg_src"], (string)json["msg_dest"]));
            var context = (JObject)json["msg_body"]["context"];
            // The comparison is ordered, so the keys must serialize in exactly this sequence; a
            // fresh response writes Data as "", not null or missing.
            Assert.Equal(new[] { "code", "description", "data" }, context.Properties().Select(p => p.Name));
            Assert.Equal("", (string)context["data"]);
        }

        [Fact]
        public void EnvelopeUsesSnakeCaseKeysAndFreshIds()
        {
            var first = StatusEventRequest.CreateEmptyOne();
            var second = StatusEventRequest.CreateEmptyOne();
            var json = JObject.Parse(JsonConvert.SerializeObject(first));

            // The envelope keys are checked in order as well as by name.
            Assert.Equal(new[] { "msg_id", "version", "msg_type", "msg_src", "msg_dest", "msg_body" },
                json.Properties().Select(p => p.Name));
            Assert.Equal(new[] { "action", "context" }, ((JObject)json["msg_body"]).Properties().Select(p => p.Name));
            Assert.Equal("1.0", (string)json["version"]);
            // Each CreateEmptyOne call produces a new message Id and a new context id.
            Assert.NotEqual(first.Id, second.Id);
            Assert.NotEqual(first.Body.Context.ContextId, second.Body.Context.ContextId);
            // Deserializing keeps the serialized Id instead of creating a new one.
            Assert.Equal(first.Id, RoundTrip<RequestMsg<StatusContext>>(first).Id);
            // GetMessageContext returns the same context object held in Body, so changes made
            // through either path are shared.
            Assert.Same(first.Body.Context, first.GetMessageContext());
            // CommandMsg carries its own Type value, separate from the "request" and "response"
            // types.
            Assert.Equal("central-command", new CommandMsg<CentralCommandContext>().Type);
        }

        [Fact]
        public void EnumDescriptionsComeFromTheirAttributes()
        {
            Assert.Equal("HX-航信税控盘", DeviceType.HX.ToDescriptionString());
            // 7 names no DeviceType member, and ToDescriptionString throws NullReferenceException
            // for it instead of returning a default.
            Assert.Throws<NullReferenceException>(() => ((DeviceType)7).ToDescriptionString());
        }
    }
}
