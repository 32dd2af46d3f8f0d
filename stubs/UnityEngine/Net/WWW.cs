// Stand-in for UnityEngine.WWW (Unity's engine is not available here): a real HTTP GET on a
// background thread. UNITY_WWW_HOSTS ("name=address:port;...") sends the requests for a host name
// to an address and port of this machine, so fixed URLs can be served by a local server.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Unity's WWW also has isDone, progress, responseHeaders, texture and POST constructors; this
    /// stub only does a GET and exposes error, bytes and text.
    /// </summary>
    public class WWW : IDisposable, IAsyncWait
    {
        /// <summary>
        /// Unity's WWW sets no such limit. Here, a request still running after 10 seconds is
        /// cancelled with "Request timeout".
        /// </summary>
        const int TimeoutMilliseconds = 10000;

        readonly string urlValue;
        readonly object gate = new object();
        readonly ManualResetEvent finished = new ManualResetEvent(false);
        readonly Stopwatch clock = Stopwatch.StartNew();
        WebRequest request;
        volatile bool done;
        byte[] data = new byte[0];
        string errorValue;

        public WWW(string url)
        {
            urlValue = url;
            Thread thread = new Thread(Fetch);
            thread.IsBackground = true;
            thread.Start();
        }

        public string error
        {
            get { return done ? errorValue : null; }
        }

        public byte[] bytes
        {
            get { return done ? data : new byte[0]; }
        }

        public string text
        {
            get
            {
                if (!done)
                {
                    return string.Empty;
                }
                // Unity chooses the decoder from the charset in the Content-Type header; this stub
                // ignores the headers, always decodes UTF-8 and drops a leading byte-order mark.
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }

        // A coroutine's `yield return www` waits here for the request, so it resumes in the next
        // frame whatever the speed of the simulated frames.
        bool IAsyncWait.IsDone
        {
            get
            {
                long left = TimeoutMilliseconds - clock.ElapsedMilliseconds;
                if (!done && (left <= 0 || !finished.WaitOne((int)left)))
                {
                    Cancel("Request timeout");
                }
                // In Unity, the coroutine stays suspended until the download ends. Here this
                // always returns true, after blocking the calling thread until the request
                // completes or the 10-second limit runs out.
                return true;
            }
        }

        public void Dispose()
        {
            Cancel("Request aborted");
        }

        void Fetch()
        {
            byte[] body = new byte[0];
            string failure = null;
            try
            {
                WebRequest req = CreateRequest(new Uri(urlValue));
                lock (gate)
                {
                    if (done)
                    {
                        return;
                    }
                    request = req;
                }
                using (WebResponse response = req.GetResponse())
                {
                    body = ReadAll(response);
                    HttpWebResponse http = response as HttpWebResponse;
                    // Unity's WWW reports an error only for status 400 and above, whereas here any
                    // status outside 200-299 is an error.
                    if (http != null && ((int)http.StatusCode < 200 || (int)http.StatusCode >= 300))
                    {
                        failure = Status(http);
                    }
                }
            }
            catch (UriFormatException)
            {
                failure = "Malformed URL";
            }
            catch (WebException e)
            {
                HttpWebResponse http = e.Response as HttpWebResponse;
                if (http != null)
                {
                    failure = Status(http);
                    try
                    {
                        body = ReadAll(http);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (e.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    failure = "Unknown host name";
                }
                else if (e.Status == WebExceptionStatus.ConnectFailure)
                {
                    failure = "The host refused the connection";
                }
                else if (e.Status == WebExceptionStatus.Timeout)
                {
                    failure = "Request timeout";
                }
                else
                {
                    failure = e.Message;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            Finish(body, failure);
        }

        static WebRequest CreateRequest(Uri uri)
        {
            string target = MappedTarget(uri.Host);
            if (target == null)
            {
                WebRequest plain = WebRequest.Create(uri);
                plain.Timeout = TimeoutMilliseconds;
                return plain;
            }
            string[] parts = target.Split(':');
            UriBuilder local = new UriBuilder(uri);
            local.Scheme = "http";
            local.Host = parts[0];
            local.Port = parts.Length > 1 ? int.Parse(parts[1]) : 80;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(local.Uri);
            req.Host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
            req.Proxy = null;
            req.Timeout = TimeoutMilliseconds;
            req.ReadWriteTimeout = TimeoutMilliseconds;
            return req;
        }

        /// <summary>The "address:port" that UNITY_WWW_HOSTS gives for a host name, or null.</summary>
        static string MappedTarget(string host)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
            if (string.IsNullOrEmpty(setting))
            {
                return null;
            }
            foreach (string entry in setting.Split(';'))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && string.Equals(entry.Substring(0, eq).Trim(), host, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Substring(eq + 1).Trim();
                }
            }
            return null;
        }

        // The standard reason phrase of the status, e.g. "404 Not Found", as Unity gives it.
        static string Status(HttpWebResponse response)
        {
            HttpStatusCode code = response.StatusCode;
            string phrase = Enum.IsDefined(typeof(HttpStatusCode), code) ? Regex.Replace(code.ToString(), "(?<=[a-z])(?=[A-Z])", " ") : response.StatusDescription;
            return (int)code + " " + phrase;
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        bool Finish(byte[] body, string failure)
        {
            lock (gate)
            {
                if (done)
                {
                    return false;
                }
                data = body;
                errorValue = failure;
                done = true;
            }
            finished.Set();
            return true;
        }

        void Cancel(string reason)
        {
            if (Finish(new byte[0], reason) && request != null)
            {
                try
                {
                    request.Abort();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
