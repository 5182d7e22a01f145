/*
 * Carries an error report from the client: the ClientContext fields plus the offending log line,
 * sent in a client-to-daemon request.
 */
using System;
using Newtonsoft.Json;
using com.peldavik.fp.Contract.MessageContext;

namespace com.peldavik.fp.Contract.Event
{
    public class ErrorContext:com.peldavik.fp.Contract.MessageContext.ClientContext
    {
        public string LogLine { get; set; }
    }

    public class ErrorEventRequest:RequestMsg<ErrorContext>
    {
        private ErrorEventRequest()
        {

        }

        /// <summary>
        /// The private constructor makes this the only way to build one; it sets the action to
        /// NOTIFY_LOG.
        /// </summary>
        public static ErrorEventRequest CreateEmptyOne()
        {
            return new ErrorEventRequest()
            {
                Body ={
                    Action = MessageActions.NOTIFY_LOG
                }
            };
        }
     }
}
