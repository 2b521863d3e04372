/*
 * Uploads one item to the web server in two stages: SendData first posts the metadata as a
 * URL-encoded form, then, if the item carries field data, posts that data as a multipart upload.
 * SendMetaData reads the XML reply for an OK status and the session id. SendFieldData passes that
 * session id along as a form parameter, so the second upload can only happen after a metadata post
 * that returned one. UploadFile builds the multipart body by hand, and SendFieldData turns its
 * HTTP response into success or a status detail. No state is shared between calls; each request is
 * built from its arguments alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.LicenceService.WebLayer
{
    /// <summary>
    /// Class for sent data to FenteVo server
    /// </summary>
    internal static class WebCommData
    {
        #region Methods
        /// <summary>
        /// Sent meta data (and field if desired) to the FenteVo web server
        /// </summary>
        /// <param name="statusDetail">detail of status if was sent error</param>
        /// <param name="metaData">meta data</param>
        /// <param name="hasFieldData">is data containing file data</param>
        /// <param name="fieldData">file data</param>
        /// <param name="itemType">filtering RUN type from data</param>
        /// <returns>was data sent OK</returns>
        internal static bool SendData(out string statusDetail, byte[] metaData, bool hasFieldData, byte[] fieldData = null, CoreObjectType itemType = CoreObjectType.BufferedArchive)
        {
            // statusDetail is filled only on the field-data path, from a 400 reply. The caller
            // compares it with the session-expired status to decide whether to repeat the whole
            // send once.
            statusDetail = null;
            String sessionId;
            bool isSent = SendMetaData(out sessionId, metaData, hasFieldData, itemType);
        
            if (hasFieldData && isSent)
            {
                // The metadata was accepted, but without a session id or field bytes the upload
                // cannot be matched to it, so the send counts as failed.
                if (String.IsNullOrEmpty(sessionId) || (fieldData == null))
                    return false;

                isSent = SendFieldData(out statusDetail, sessionId, fieldData);
            }

            return isSent;
        }
        /// <summary>
        /// Sent meta data to the FenteVo web server
        /// </summary>
        /// <param name="sessionId">session id - for sending field data</param>
        /// <param name="metaData">meta data</param>
        /// <param name="hasFieldData">is data containing file data</param>
        /// <param name="itemType">filtering RUN type from data</param>
        /// <returns>was metaData sent OK</returns>
        internal static bool SendMetaData(out string sessionId, byte[] metaData, bool hasFieldData, CoreObjectType itemType = CoreObjectType.BufferedArchive)
        {
            bool IsSentMetaData = false;
            sessionId = null;

            using (var client = new WebClient())
            {
                NameValueCollection parameters = new NameValueCollection();
                // The metadata bytes are decoded as UTF-8 text into an ordinary form field;
                // UploadValues URL-encodes it in the POST body.
                parameters.Add(WebCommConst.MetaDataParameter, UTF8Encoding.UTF8.GetString(metaData));
                parameters.Add(WebCommConst.DataTypeParameter, itemType.ToString());
                String fieldDataParameter = hasFieldData ? WebCommConst.HasFieldDataTrue : WebCommConst.HasFieldDataFalse;
                parameters.Add(WebCommConst.HasFieldDataParameter, fieldDataParameter);
                try
                {
                    byte[] sendResult = client.UploadValues(WebCommConst.MetaDataUri, WebCommConst.PostMethod, parameters);
                    XmlDocument resultDoc = new XmlDocument();
                    // With no resolver, loading the reply does not fetch external DTDs or
                    // entities.
                    resultDoc.XmlResolver = null;

                    using (MemoryStream stream = new MemoryStream(sendResult))
                        resultDoc.Load(stream);

                    XmlNodeList list = resultDoc.GetElementsByTagName(WebCommConst.StatusCode);

                    // Success needs exactly one status_code element whose text is exactly OK. No
                    // element, several, or any other text leaves the result false.
                    if ((list.Count == 1) && (list[0].InnerText == WebCommConst.StatusCodeOk))
                    {
                        IsSentMetaData = true;
                        XmlNodeList sessionList = resultDoc.GetElementsByTagName(WebCommConst.SessionId);

                        // The session id is taken only when exactly one element is present;
                        // otherwise it stays null, which SendData then rejects whenever field data
                        // is required.
                        if (sessionList.Count == 1)
                            sessionId = sessionList[0].InnerText;
                    }

                    return IsSentMetaData;
                }

                catch
                {
                    // Network errors and replies that are not well-formed XML both end here, with
                    // sessionId still null.
                    return false;
                }
            }
        }
        /// <summary>
        /// Sent field data to the FenteVo web server
        /// </summary>
        /// <param name="statusDetail">detail of status if was sent error</param>
        /// <param name="sessionId">session id - returned from server while was sent metaData</param>
        /// <param name="fieldData">file data</param>
        /// <returns>was data sent OK</returns>
        internal static bool SendFieldData(out string statusDetail, String sessionId, byte[] fieldData)
        {
            XmlDocument resultDoc = new XmlDocument();
            resultDoc.XmlResolver = null;
            statusDetail = null;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(WebCommConst.SessionId, sessionId);

            try
            {
                HttpWebResponse response;
                // UploadFile hands back a response even when the request failed with an HTTP
                // status, so the status code can still be inspected below.
                bool IsSentFieldData = UploadFile(out response, WebCommConst.FieldDataUri, fieldData, parameters);
                using (response)
                {

                // Only 201 Created counts as success; a 200 or other 2xx reply returns false.
                if (IsSentFieldData && (response != null))
                    using (response)
                        return (response.StatusCode == HttpStatusCode.Created);

                // A 400 reply carries an XML body whose status_detail is passed up, for example
                // the session-expired code that makes the caller retry.
                if (!IsSentFieldData && (response != null) && (response.StatusCode == HttpStatusCode.BadRequest))
                    using (Stream responseStream = response.GetResponseStream())
                        if (responseStream != null)
                        {
                            resultDoc.Load(responseStream);
                            XmlNodeList list = resultDoc.GetElementsByTagName(WebCommConst.StatusDetail);

                            if (list.Count == 1)
                                statusDetail = list[0].InnerText;
                        }

                return false;
                }
            }

            catch
            {
                // Failures while reading or parsing the 400 body also end as a plain false.
                return false;
            }
        }
        /// <summary>
        /// POST data and file to FenteVo web server
        /// </summary>
        /// <param name="response">filled response from web server</param>
        /// <param name="uri">web address</param>
        /// <param name="fieldData">file data</param>
        /// <param name="parameters">file parameters</param>
        /// <returns>was data sent correctly</returns>
        private static bool UploadFile(out HttpWebResponse response, string uri, byte[] fieldData, Dictionary<string, string> parameters)
        {
            try
            {
                HttpWebRequest httpWebRequest2 = (HttpWebRequest)WebRequest.Create(uri);

                httpWebRequest2.Method = WebCommConst.PostMethod;
                // The boundary is "--", then 25 dashes, then the current tick count in hex. That
                // gives 27 dashes plus hex digits, which differ from one request to the next.
                string formDataBoundary = WebCommConst.BaseDelimiter + WebCommConst.LineDelimiter + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
                httpWebRequest2.ContentType = WebCommConst.MultiPartFormData + formDataBoundary;
                // In the body every delimiter line is the header boundary with another "--" in
                // front (29 dashes plus hex), as multipart/form-data requires.
                formDataBoundary = WebCommConst.BaseDelimiter + formDataBoundary;

                using (Stream requestStream = httpWebRequest2.GetRequestStream())
                {
                    byte[] boundaryBytes;

                    // Each form parameter is written as a delimiter line, then a
                    // Content-Disposition header whose format ends in two newlines (the blank line
                    // before the value), then the UTF-8 value and a newline. Here the only
                    // parameter is session_id.
                    foreach (KeyValuePair<string, string> pair in parameters)
                    {
                        boundaryBytes = Encoding.ASCII.GetBytes(formDataBoundary + Environment.NewLine);
                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                        boundaryBytes = Encoding.ASCII.GetBytes(string.Format(WebCommConst.ContentDispositionForParameter, pair.Key, Environment.NewLine));
                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                        boundaryBytes = Encoding.UTF8.GetBytes(pair.Value + Environment.NewLine);
                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    }

                    // The file part follows the parameters under the fixed field and file name
                    // "file", typed as application/octet-stream.
                    boundaryBytes = Encoding.ASCII.GetBytes(formDataBoundary + Environment.NewLine);
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    String fileName = WebCommConst.GeneralFileName;
                    boundaryBytes = Encoding.UTF8.GetBytes(string.Format(WebCommConst.ContentDispositionForFile, WebCommConst.GeneralFileName, fileName, Environment.NewLine));
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    boundaryBytes = Encoding.ASCII.GetBytes(string.Format(WebCommConst.ContentType, WebCommConst.ApplicationOctetStream, Environment.NewLine));
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    // The field data is written raw, with no encoding; a newline then separates it
                    // from the closing delimiter.
                    requestStream.Write(fieldData, 0, fieldData.Length);
                    boundaryBytes = Encoding.ASCII.GetBytes(Environment.NewLine);
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    // The final delimiter gets a trailing "--", which marks the end of the
                    // multipart body.
                    boundaryBytes = Encoding.ASCII.GetBytes(formDataBoundary + WebCommConst.BaseDelimiter);
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                }

                // GetResponse throws a WebException for non-success HTTP statuses, so a normal
                // return here means the server accepted the request.
                response = (HttpWebResponse)httpWebRequest2.GetResponse();

                return true;
            }

            catch (WebException ex)
            {
                // For HTTP error statuses the exception carries the response; for failures such as
                // a DNS error or timeout it is null.
                response = (HttpWebResponse)ex.Response;

                return false;
            }

            catch (Exception)
            {
                // Other exceptions, such as building the request or writing the stream, leave no
                // response to inspect.
                response = null;

                return false;
            }
        }
        #endregion Methods
    }
}
