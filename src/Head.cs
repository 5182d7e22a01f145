/*
 * Defines the JSON envelope shared by all messages and the lookup from a message type to its
 * handler. A Message carries id, version, type, source, destination and a body made of an action
 * plus a typed context. Its constructor fills in a fresh GUID id, version "1.0" and a body whose
 * context is built by reflection; the request, response and command subclasses then stamp the type
 * and default route. HandlerRegistry maps a message type's full name either to a handler type,
 * created anew on each resolve, or to one shared handler instance, and falls back to
 * DefaultMessageHandler when nothing matches.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using com.peldavik.fp.Contract.MessageContext;
using System.Diagnostics;


namespace com.peldavik.fp.Contract
{
    public class MessageBody<TContextType>
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("context")]
        public TContextType Context { get; set; }

        public MessageBody()
        {
            // TContextType needs a public parameterless constructor, or building any message
            // throws MissingMethodException. The factory methods' nested initializers, such as
            // Body = { Context = { ... } }, write into this object rather than replacing it.
            Context = Activator.CreateInstance<TContextType>();
        }
    }

    public class Message<TContextType>:IMessageObj
    {
        [JsonProperty("msg_id")]
        public string Id { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("msg_type")]
        public string Type { get; set; }

        [JsonProperty("msg_src")]
        public string Source { get; set; }

        [JsonProperty("msg_dest")]
        public string Destination { get; set; }

        [JsonProperty("msg_body")]
        public MessageBody<TContextType> Body { get; set; }

        public Message()
        {
            // Every message gets a new id when it is constructed; on deserialization the incoming
            // msg_id, when present, overwrites it.
            Id = Guid.NewGuid().ToString();
            Version = "1.0";
            Body = new MessageBody<TContextType>();
        }

        public TContextType GetMessageContext()
        {
            return Body.Context;
        }
    }

    public class RequestMsg<TContextType> : Message<TContextType>
    {
        public RequestMsg()
        {
            // Object initializers in subclasses run after this constructor, which is how the
            // factory methods override these client-to-daemon defaults.
            Type = "request";
            Source = "client";
            Destination = "daemon";
        }
    }


    public class ResponseMsg<TDataType> : Message<ResponseContext<TDataType>>
    {
        public ResponseMsg()
        {
            // Source and Destination stay null unless the creator sets them.
            Type = "response";
        }
    }

    public class CommandMsg<TContextType> : Message<TContextType>
    {
        public CommandMsg()
        {
            Type = "central-command";
        }
    }

    /// <summary>
    /// These are const, so their values are compiled into calling assemblies; changing one means
    /// rebuilding every sender and receiver.
    /// </summary>
    public class MessageActions
    {
        //Client向Daemon发送的消息actions
        public const string NOTIFY_CRASH = "notify-crash";
        public const string NOTIFY_LOG = "notify-log";
        public const string NOTIFY_ERROR = "notify-error";
        public const string NOTIFY_STATUS = "notify-status";

        //RemoteControl的相关action
        public const string FP_FETCH_ENVIRIONENT = "fp.FetchEnvironment";
    }

    public interface IMessageObj
    {
    }

    public interface IMessageHandler
    {
        void Execute(object message);
    }

    public abstract class MessageHandler<T> : IMessageHandler
    {
        /// <summary>
        /// Because this field is static in a generic class, each closed MessageHandler&lt;T&gt; has
        /// its own TraceSource, all named MessageHandler and so driven by the same trace settings.
        /// </summary>
        private static readonly TraceSource handlerEventSource = new TraceSource("MessageHandler");

        public abstract void Execute(T message);

        #region IMessageHandler Members

        /// <summary>
        /// A message of the wrong type fails the cast with InvalidCastException. That, or any
        /// exception from the handler, is written as an Error trace carrying only its message and
        /// never reaches the caller.
        /// </summary>
        void IMessageHandler.Execute(object message)
        {
            try
            {
                Execute((T)message);
            }
            catch (Exception ex)
            {
                handlerEventSource.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }

        #endregion
    }


    public class DefaultMessageHandler : MessageHandler<object>
    {
        public override void Execute(object message)
        {
            // Reached through IMessageHandler, this exception is caught and traced, so an
            // unresolved message ends as a single error trace entry.
            throw new NotImplementedException("没有找到对应的消息处理类：DefaultMessageHandler");
        }
    }

    public class HandlerRegistry
    {
        /// <summary>
        /// Keys are the message type's FullName, so a handler registered for a base type is not
        /// found for a subclass, and each closed generic type needs its own entry.
        /// </summary>
        private readonly Dictionary<string, Type> _handlers = new Dictionary<string, Type>();

        private readonly Dictionary<string, IMessageHandler> _handlerInstances =
            new Dictionary<string, IMessageHandler>();

        public void Register<T, T2>()
            where T2 : IMessageHandler
        {
            // Dictionary.Add throws ArgumentException on a second registration for the same
            // message type. There is no new() constraint, so a handler type without a public
            // parameterless constructor fails only later, in Resolve.
            _handlers.Add(typeof(T).FullName, typeof(T2));
        }

        public void RegisterInstance<T>(IMessageHandler handler)
        {
            _handlerInstances.Add(typeof(T).FullName, handler);
        }

        public void RemoveInstance<T>()
        {
            _handlerInstances.Remove(typeof(T).FullName);
        }

        public void Remove<T>()
        {
            _handlers.Remove(typeof(T).FullName);
        }


        /// <summary>
        /// Creates a fresh handler on every call, so handler state is not shared between messages.
        /// This never consults instances registered with RegisterInstance.
        /// </summary>
        public IMessageHandler Resolve<T>()
        {
            if (_handlers != null)
            {
                var key = typeof(T).FullName;
                if (_handlers.ContainsKey(key))
                {
                    return (IMessageHandler)Activator.CreateInstance(_handlers[key]);
                }
            }

            return new DefaultMessageHandler();
        }

        public IMessageHandler ResolveInstance(Type type)
        {
            if (_handlerInstances != null && type != null)
            {
                // FullName is null for some types, such as generic type parameters; those throw
                // InvalidOperationException instead of falling back to the default handler.
                if (_handlerInstances.ContainsKey(type.FullName ?? throw new InvalidOperationException()))
                {
                    return _handlerInstances[type.FullName];
                }
            }

            return new DefaultMessageHandler();
        }

        public IMessageHandler Resolve(Type type)
        {
            if (_handlers != null && type != null)
            {
                if (_handlers.ContainsKey(type.FullName ?? throw new InvalidOperationException()))
                {
                    return (IMessageHandler)Activator.CreateInstance(_handlers[type.FullName]);
                }
            }

            return new DefaultMessageHandler();
        }
    }
}
