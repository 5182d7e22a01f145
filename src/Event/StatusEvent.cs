/*
 * Builds the status notification a client sends to the daemon: the ClientContext fields plus a
 * free-text Status.
 */
using System;
using com.peldavik.fp.Contract.MessageContext;

namespace com.peldavik.fp.Contract.Event
{
    public class StatusContext : com.peldavik.fp.Contract.MessageContext.ClientContext
    {
        public string Status { get; set; }
    }

    public class StatusEventRequest : RequestMsg<StatusContext>
    {
        private StatusEventRequest()
        {

        }

        /// <summary>
        /// Status is a plain string, not the ClientStatus enum, so any text is accepted. The route
        /// set here matches RequestMsg's default.
        /// </summary>
        public static StatusEventRequest CreateEmptyOne()
        {
            return new StatusEventRequest()
            {
                Source = "client",
                Destination = "daemon",
                Body = {
                    Action = MessageActions.NOTIFY_STATUS
                }
            };
        }
    }
}
