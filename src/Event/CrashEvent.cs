/*
 * Builds the crash notification a client sends to the daemon. Its context adds process, thread,
 * exception pointer and stack text to the ClientContext fields.
 */
using System;
using Newtonsoft.Json;
using com.peldavik.fp.Contract.MessageContext;

namespace com.peldavik.fp.Contract.Event
{
    public class CrashEventRequest : RequestMsg<CrashContext>
    {
        private CrashEventRequest()
        {

        }

        public static CrashEventRequest CreateEmptyOne()
        {
            return new CrashEventRequest()
            {
                Source = "client",
                Destination = "daemon",
                Body =
                {
                    Action = MessageActions.NOTIFY_CRASH
                }
            };
        }
    }

    public class CrashContext:com.peldavik.fp.Contract.MessageContext.ClientContext
    {
        /// <summary>
        /// Pointer and handle values mean something only inside the process that captured them;
        /// ExceptionStackStr is the part readable elsewhere.
        /// </summary>
        public IntPtr ExceptionPtr { get; set; }

        public uint CurrentProcessId { get; set; }

        public uint CurrentThreadId { get; set; }

        public IntPtr CurrentThreadHandle { get; set; }

        public string ExceptionStackStr { get; set; }
    }
}
