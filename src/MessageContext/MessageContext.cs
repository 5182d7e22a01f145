/*
 * Holds the context types carried in message bodies. ClientContext describes the reporting client:
 * its identity, tax device, corporation, machine, operating system and network details.
 * ResponseContext carries a response's code, description and data. ClientContext is the base that
 * the crash, error and status contexts extend. Its properties have no JsonProperty names, so they
 * serialize under their C# names, unlike the snake_case envelope fields.
 */
using System;
using Newtonsoft.Json;
using com.peldavik.fp.Contract.MessageContext;

namespace com.peldavik.fp.Contract.MessageContext
{
    public class ClientContext
    {
        private string _taxDevice;
        private string _userId;
        private string _corpId;
        private string _corpDescription;
        private string _clientUniqueId;
        private string _clientVersion;

        /// <summary>
        /// Chinese labels that name the invoice helper app and the watchdog process.
        /// </summary>
        public static string CATEGORY_FPCLIENT = "发票助手";
        public static string CATEGORY_DAEMON = "守护进程";

        public ClientContext(string contextId)
        {
            ContextId = contextId;
        }

        public ClientContext()
        {
            // This is the constructor Activator.CreateInstance uses when a message is built, so
            // each new message context starts with its own GUID ContextId.
            ContextId = Guid.NewGuid().ToString();
        }


        public string TaxDevice
        {
            get { return _taxDevice; }
            set { _taxDevice = value; }
        }

        public string ApiBaseUrl { get; set; }

        public string WorkingTaxCode { get; set; }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public string CorpId
        {
            get { return _corpId; }
            set { _corpId = value; }
        }

        public string CorpDescription
        {
            get { return _corpDescription; }
            set { _corpDescription = value; }
        }

        public string ClientUniqueId
        {
            get { return _clientUniqueId; }
            set { _clientUniqueId = value; }
        }

        public string DaemonUniqueId { get; set; }

        public string ContextId { get; set; }

        public string Category { get; set; }

        public string ClientVersion
        {
            get { return _clientVersion; }
            set { _clientVersion = value; }
        }


        public string OSVersion { get; set; }

        public bool Is64BitOperatingSystem { get; set; }

        public bool Is64BitProcess { get; set; }

        public string OSFriendlyName { get; set; }

        public string WindowsUserId { get; set; }

        public bool IsWindowsAdmin { get; set; }

        public string IP { get; set; }

        public bool IsNetworkAvailableWhenCrash { get; set; }

        /// <summary>
        /// Kept as free-form text; no date format is enforced here.
        /// </summary>
        public string EventTime { get; set; }
    }

    public class ResponseContext<TDataType>
    {
        [JsonProperty("code")] 
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Stays null for reference types until it is set, as FetchEnvCommandResponse does with an
        /// empty string.
        /// </summary>
        [JsonProperty("data")]
        public TDataType Data { get; set; }
    }
}
