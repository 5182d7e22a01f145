/*
 * Tests the handler registry and the way messages are dispatched to handlers. When the module
 * loads, TraceRecorder attaches itself to each TraceSource named "MessageHandler", so the errors
 * that handlers trace end up in a static queue that the tests read. Two small handlers serve as
 * fixtures: one stores the message it receives and one always throws. The tests check that a
 * registered type resolves to a new handler on each call, that a registered instance is shared
 * until removed, and that dispatch failures are traced rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using com.peldavik.fp.Contract;
using com.peldavik.fp.Contract.Event;
using Newtonsoft.Json;
using Xunit;

namespace com.peldavik.fp.Contract.Tests
{
    public class StatusHandler : MessageHandler<RequestMsg<StatusContext>>
    {
        /// <summary>
        /// Set by Execute so a test can check that the very object passed to the registry's handler
        /// arrived here.
        /// </summary>
        public RequestMsg<StatusContext> Received;

        public override void Execute(RequestMsg<StatusContext> message)
        {
            Received = message;
        }
    }

    public class ThrowingHandler : MessageHandler<RequestMsg<ErrorContext>>
    {
        public override void Execute(RequestMsg<ErrorContext> message)
        {
            // The thrown text includes LogLine, so the test can match the traced line exactly,
            // e.g. "Error: handler failed: disk full".
            throw new InvalidOperationException("handler failed: " + message.Body.Context.LogLine);
        }
    }

    /// <summary>Records every trace written to the "MessageHandler" sources, from the first one made.</summary>
    public class TraceRecorder : TraceListener
    {
        /// <summary>
        /// Static because each matching source gets its own listener instance, and concurrent
        /// because xUnit can run test classes in parallel. Nothing clears it, so lines from every
        /// test pile up and asserts must use Contains.
        /// </summary>
        public static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        /// <summary>
        /// Module initializers run when the assembly loads, before any test body, so the hook is in
        /// place before the first "MessageHandler" source is built.
        /// </summary>
        [ModuleInitializer]
        internal static void Attach()
        {
            // Initializing fires for every TraceSource as it is set up, so the name check limits
            // recording to the handler source.
            TraceSource.Initializing += (sender, e) =>
            {
                if (e.TraceSource.Name == "MessageHandler")
                {
                    // A TraceSource with no configuration has its switch Off, so without this line
                    // even Error events would be filtered out before reaching the listener.
                    e.TraceSource.Switch.Level = SourceLevels.All;
                    e.TraceSource.Listeners.Add(new TraceRecorder());
                }
            };
        }

        /// <summary>
        /// Stores "type: text"; TraceEventType.Error prints as "Error", which gives the prefix the
        /// asserts look for.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            Lines.Enqueue(eventType + ": " + message);
        }

        /// <summary>
        /// Write and WriteLine are abstract in TraceListener, so they must be overridden; they are
        /// left empty so only TraceEvent output is recorded.
        /// </summary>
        public override void Write(string message) { }

        public override void WriteLine(string message) { }
    }

    public class HandlerTests
    {
        [Fact]
        public void RegisteredTypeResolvesToANewHandlerThatGetsTheMessage()
        {
            var registry = new HandlerRegistry();
            registry.Register<RequestMsg<StatusContext>, StatusHandler>();
            // The round trip gives the same message type a receiving daemon would build from JSON.
            var message = JsonConvert.DeserializeObject<RequestMsg<StatusContext>>(
                JsonConvert.SerializeObject(StatusEventRequest.CreateEmptyOne()));

            var handler = registry.Resolve(message.GetType());
            handler.Execute(message);

            Assert.Same(message, ((StatusHandler)handler).Received);
            Assert.IsType<StatusHandler>(registry.Resolve<RequestMsg<StatusContext>>());
            // Resolve creates a new handler on every call, so per-message state such as Received
            // is never shared.
            Assert.NotSame(handler, registry.Resolve<RequestMsg<StatusContext>>());
            // A message type can be registered only once; a second registration throws instead of
            // replacing the first.
            Assert.Throws<ArgumentException>(() => registry.Register<RequestMsg<StatusContext>, StatusHandler>());

            registry.Remove<RequestMsg<StatusContext>>();
            // After Remove, and for types never registered or a null type, Resolve returns a
            // DefaultMessageHandler rather than throwing.
            Assert.IsType<DefaultMessageHandler>(registry.Resolve<RequestMsg<StatusContext>>());
            Assert.IsType<DefaultMessageHandler>(registry.Resolve(typeof(RequestMsg<ErrorContext>)));
            Assert.IsType<DefaultMessageHandler>(registry.Resolve(null));
            // An open generic parameter like List<>'s T has a null FullName, and Resolve throws on
            // it instead of using the fallback.
            var typeWithoutFullName = typeof(List<>).GetGenericArguments()[0];
            Assert.Throws<InvalidOperationException>(() => registry.Resolve(typeWithoutFullName));
        }

        [Fact]
        public void RegisteredInstanceIsSharedUntilRemoved()
        {
            var registry = new HandlerRegistry();
            var handler = new StatusHandler();
            // Instance registrations live apart from type registrations and hand back this one
            // object each time.
            registry.RegisterInstance<RequestMsg<StatusContext>>(handler);

            Assert.Same(handler, registry.ResolveInstance(typeof(RequestMsg<StatusContext>)));
            // Resolve reads only the type registrations, so the instance is not visible through
            // it.
            Assert.IsType<DefaultMessageHandler>(registry.Resolve<RequestMsg<StatusContext>>());

            registry.RemoveInstance<RequestMsg<StatusContext>>();
            Assert.IsType<DefaultMessageHandler>(registry.ResolveInstance(typeof(RequestMsg<StatusContext>)));
        }

        [Fact]
        public void DispatchFailuresAreTracedAndNotThrown()
        {
            var error = ErrorEventRequest.CreateEmptyOne();
            error.Body.Context.LogLine = "disk full";

            ((IMessageHandler)new ThrowingHandler()).Execute(error);
            ((IMessageHandler)new StatusHandler()).Execute("not a status message");
            ((IMessageHandler)new DefaultMessageHandler()).Execute(error);

            // Reaching this line shows that all three Execute calls returned normally. The first
            // failure is traced with its exception text, the string message produces a line that
            // names System.String, and the default handler traces its own name.
            Assert.Contains("Error: handler failed: disk full", TraceRecorder.Lines);
            Assert.Contains(TraceRecorder.Lines, line => line.StartsWith("Error: ") && line.Contains("System.String"));
            Assert.Contains("Error: 没有找到对应的消息处理类：DefaultMessageHandler", TraceRecorder.Lines);
        }
    }
}
