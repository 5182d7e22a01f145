/*
 * Defines the environment-fetch exchange between the central server and the daemon. Central sends
 * a request naming the admin socket, and the daemon routes a string response back to central; both
 * are tagged with the fp.FetchEnvironment action.
 */
using System;
using Newtonsoft.Json;
using com.peldavik.fp.Contract.MessageContext;

namespace com.peldavik.fp.Contract.Event
{
    public class CentralCommandContext
    {
        [JsonProperty("admin_socket_id")]
        public string AdminSocketId { get; set; }
    }

    public class FetchEnvCommandResponse:ResponseMsg<string>
    {

        private FetchEnvCommandResponse()
        {

        }

        public static FetchEnvCommandResponse CreateEmptyOne()
        {
            // Type stays "response", as set by ResponseMsg, and Data starts as an empty string
            // rather than null.
            return new FetchEnvCommandResponse()
            {
                Source = "daemon",
                Destination = "central",
                Body = {
                    Action = MessageActions.FP_FETCH_ENVIRIONENT,
                    Context = {
                        Data = string.Empty
                    }
                }
            };
        }
     }

    public class FetchEnvCommandRequest : RequestMsg<CentralCommandContext>
    {
        private FetchEnvCommandRequest()
        {

        }

        public static FetchEnvCommandRequest CreateEmptyOne()
        {
            // Built on RequestMsg, so Type is "request" rather than CommandMsg's
            // "central-command". The new CentralCommandContext replaces the one the constructor
            // made.
            return new FetchEnvCommandRequest()
            {
                Source = "central",
                Destination = "daemon",
                Body ={
                    Action = MessageActions.FP_FETCH_ENVIRIONENT,
                    Context = new CentralCommandContext()
                }
            };
        }
    }
}
