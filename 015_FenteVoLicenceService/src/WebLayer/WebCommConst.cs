using System;
using System.Configuration;

namespace FenteVo.LicenceService.WebLayer
{
    /// <summary>
    /// Class contain const for sending of data to the FenteVo web server
    /// </summary>
    internal static class WebCommConst
    {
        #region Constants
        /// <summary>
        /// URI for sending meta data
        /// </summary>
        public static readonly string MetaDataUri = OnServer("http://datacoll.example/datacoll/metadata/");
        /// <summary>
        /// URI for sending field data
        /// </summary>
        public static readonly string FieldDataUri = OnServer("http://datacoll.example/datacoll/file/");
        /// <summary>
        /// Setting (appSettings) with the web server's address (scheme, host and port) in place of the fixed one
        /// </summary>
        public const string ServerSetting = "DataCollectionServer";
        /// <summary>
        /// Name of method for sending
        /// </summary>
        public const string PostMethod = "POST";

        /// <summary>
        /// Status code if data were sent correctly
        /// </summary>
        public const string StatusCodeOk = "OK";
        /// <summary>
        /// Status code if sessionid is expired
        /// </summary>
        public const string StatusSessionExpired = "SESSION_EXPIRED";

        /// <summary>
        /// Parameter for meta data
        /// </summary>
        public const string MetaDataParameter = "metadata";
        /// <summary>
        /// Parameter for selct data type
        /// </summary>
        public const string DataTypeParameter = "data_type";
        /// <summary>
        /// Parameter for sessionid
        /// </summary>
        public const string SessionIdParameter = "session_id";
        /// <summary>
        /// Parameter for inform server that containing field data
        /// </summary>
        public const string HasFieldDataParameter = "file_attached";
        /// <summary>
        /// Value if file field contain data
        /// </summary>
        public const string HasFieldDataTrue = "1";
        /// <summary>
        /// Value if file field not contain data
        /// </summary>
        public const string HasFieldDataFalse = "0";

        /// <summary>
        /// Xml parameter for stuts code
        /// </summary>
        public const string StatusCode = "status_code";
        /// <summary>
        /// XML parameter for status detail
        /// </summary>
        public const string StatusDetail = "status_detail";
        /// <summary>
        /// XML parameter for sesssion id
        /// </summary>
        public const string SessionId = "session_id";


        /// <summary>
        /// Delimiter for attached file data
        /// </summary>
        public static readonly string LineDelimiter = new string('-', 25);
        /// <summary>
        /// Basic delimiter for data sent
        /// </summary>
        public const string BaseDelimiter = "--";

        /// <summary>
        /// Flag for multipart data
        /// </summary>
        public const string MultiPartFormData = "multipart/form-data; boundary=";
        /// <summary>
        /// Flag for file data
        /// </summary>
        public const string ApplicationOctetStream = "application/octet-stream";

        /// <summary>
        /// Format of string for individula addition key-value parameter
        /// </summary>
        public const string ContentDispositionForParameter = "Content-Disposition: form-data; name=\"{0}\"{1}{1}";
        /// <summary>
        /// Format of file parameter
        /// </summary>
        public const string ContentDispositionForFile = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}";
        /// <summary>
        /// Format of type data parameter
        /// </summary>
        public const string ContentType = "Content-Type: {0}{1}{1}";
        /// <summary>
        /// Name of processed file
        /// </summary>
        public const string GeneralFileName = "file";
        #endregion Constants

        /// <summary>
        /// The given URI on the server that the setting names, if any
        /// </summary>
        private static string OnServer(string uri)
        {
            // Read from appSettings once, while the type initializes, so both URIs keep their
            // value until restart.
            string server = ConfigurationManager.AppSettings[ServerSetting];
            // An empty or missing setting keeps the fixed URI. Otherwise only scheme, host and
            // port come from the setting, and the fixed path such as "/datacoll/metadata/"
            // replaces any path it has. A malformed setting throws during type initialization.
            return String.IsNullOrEmpty(server) ? uri : new Uri(new Uri(server), new Uri(uri).AbsolutePath).ToString();
        }
    }
}
