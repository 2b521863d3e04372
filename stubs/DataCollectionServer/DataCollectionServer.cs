// Stand-in for the data-collection web server that the licence service (015's WebComm) uploads
// buffered archives to; the real server can't be had. It listens on loopback and takes the two
// POSTs that WebCommData sends:
//   /datacoll/metadata/  a form (metadata, data_type, file_attached): stores the metadata as
//                        FOLDER/SESSION.xml and answers <status_code>OK</status_code> with a new
//                        <session_id> (kept for the file when file_attached is 1);
//   /datacoll/file/      a multipart form (session_id and the file): stores the file as
//                        FOLDER/SESSION.file and answers 201 Created; an unknown session gets
//                        400 with <status_detail>SESSION_EXPIRED</status_detail>.
// Refusing (Refuse, or --refuse) it answers both with an error (status REFUSED, 400 for the file).
// Started: mono DataCollectionServer.exe FOLDER [--port N] [--refuse]   (port 8738 by default,
// the one the licence service's app.config names; --port 0 takes a free one); serves until killed.
namespace FenteVo.DataCollectionServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public sealed class DataCollectionServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private int _refused;

        public DataCollectionServer(string folder, int port = 0)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }

            Address = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(Address + "datacoll/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "DataCollectionServer" };
            _thread.Start();
        }

        /// <summary>The folder that the uploads are stored in.</summary>
        public string Folder { get; }

        /// <summary>The server's address, as the licence service's DataCollectionServer setting takes it.</summary>
        public string Address { get; }

        /// <summary>Whether uploads are answered with an error.</summary>
        public bool Refuse { get; set; }

        /// <summary>How many POSTs were refused.</summary>
        public int Refused => _refused;

        public static void Main(string[] args)
        {
            int port = 8738;
            bool refuse = false;
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--refuse": refuse = true; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }

            var server = new DataCollectionServer(args[0], port) { Refuse = refuse };
            Console.WriteLine("Data-collection stand-in at {0}, uploads in {1}", server.Address, server.Folder);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            _listener.Close();
            _thread.Join(2000);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }

                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            byte[] body;
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }

            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod != "POST")
                Reply(response, HttpStatusCode.MethodNotAllowed, null);
            else if (path == "/datacoll/metadata")
                TakeMetadata(ParseForm(Encoding.ASCII.GetString(body)), response);
            else if (path == "/datacoll/file")
                TakeFile(ParseMultipart(body, request.ContentType), response);
            else
                Reply(response, HttpStatusCode.NotFound, null);
        }

        private void TakeMetadata(Dictionary<string, string> form, HttpListenerResponse response)
        {
            string metadata;
            if (Refuse || !form.TryGetValue("metadata", out metadata))
            {
                Interlocked.Increment(ref _refused);
                Reply(response, HttpStatusCode.OK, "<status_code>REFUSED</status_code><status_detail>The upload is refused.</status_detail>");
                return;
            }

            string session = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Folder, session + ".xml"), metadata, Encoding.UTF8);
            string attached;
            if (form.TryGetValue("file_attached", out attached) && attached == "1")
                lock (_sessions) _sessions.Add(session);
            Console.WriteLine("metadata {0} ({1}), session {2}", form.ContainsKey("data_type") ? form["data_type"] : "", attached, session);
            Reply(response, HttpStatusCode.OK, "<status_code>OK</status_code><session_id>" + session + "</session_id>");
        }

        private void TakeFile(Dictionary<string, byte[]> parts, HttpListenerResponse response)
        {
            byte[] value, file;
            string session = parts.TryGetValue("session_id", out value) ? Encoding.UTF8.GetString(value) : null;
            if (Refuse)
            {
                Interlocked.Increment(ref _refused);
                Reply(response, HttpStatusCode.BadRequest, "<status_code>REFUSED</status_code><status_detail>REFUSED</status_detail>");
                return;
            }

            bool known;
            lock (_sessions) known = session != null && _sessions.Remove(session);
            if (!known || !parts.TryGetValue("file", out file))
            {
                Reply(response, HttpStatusCode.BadRequest, "<status_code>ERROR</status_code><status_detail>SESSION_EXPIRED</status_detail>");
                return;
            }

            File.WriteAllBytes(Path.Combine(Folder, session + ".file"), file);
            Console.WriteLine("file of session {0}, {1} bytes", session, file.Length);
            Reply(response, HttpStatusCode.Created, "<status_code>OK</status_code>");
        }

        private static void Reply(HttpListenerResponse response, HttpStatusCode status, string content)
        {
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><result>" + content + "</result>");
            response.StatusCode = (int)status;
            response.ContentType = "text/xml";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    form[WebUtility.UrlDecode(pair.Substring(0, equals))] = WebUtility.UrlDecode(pair.Substring(equals + 1));
            }

            return form;
        }

        /// <summary>
        /// The parts of a multipart form by name; lines may end in CRLF or LF (the sender writes
        /// Environment.NewLine).
        /// </summary>
        private static Dictionary<string, byte[]> ParseMultipart(byte[] body, string contentType)
        {
            var parts = new Dictionary<string, byte[]>();
            int at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.Ordinal);
            if (at < 0)
                return parts;

            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(at + 9).Trim('"'));
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                start += delimiter.Length;
                int end = IndexOf(body, delimiter, start);
                if (end < 0)
                    break;

                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\n\n"), start);
                int crlf = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                bool crlfLines = crlf >= 0 && (headersEnd < 0 || crlf < headersEnd);
                int contentStart = crlfLines ? crlf + 4 : headersEnd + 2;
                if (headersEnd >= 0 || crlf >= 0)
                {
                    string headers = Encoding.UTF8.GetString(body, start, contentStart - start);
                    int name = headers.IndexOf("name=\"", StringComparison.Ordinal);
                    int contentEnd = end;
                    if (contentEnd > contentStart && body[contentEnd - 1] == '\n') contentEnd--;
                    if (crlfLines && contentEnd > contentStart && body[contentEnd - 1] == '\r') contentEnd--;
                    if (name >= 0 && contentStart <= contentEnd)
                    {
                        string partName = headers.Substring(name + 6, headers.IndexOf('"', name + 6) - name - 6);
                        var content = new byte[contentEnd - contentStart];
                        Array.Copy(body, contentStart, content, 0, content.Length);
                        parts[partName] = content;
                    }
                }

                start = end;
            }

            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }

            return -1;
        }
    }
}
