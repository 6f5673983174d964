/*
 * Sends GET and POST requests and returns the reply body as text. Each public call builds its
 * request in CreateRequest, which fixes the method, the accepted type, an identifying header and
 * optional Basic credentials. It then hands the request to Send, which writes a UTF-8 body when
 * there is one and reads the whole reply. HttpPostJSON always sends credentials.
 */
namespace BxServiceLib.Base
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Web;

    /// <summary>
    /// Plain HTTP calls that return the reply's body. A failed request throws; when the server sent
    /// a body with its error, that body is the exception's message.
    /// </summary>
    public static class RESTLib
    {
        public class ParEntry
        {
            public string Name;
            public string Value;

            public ParEntry(string name, string value)
            {
                Name = name;
                Value = value;
            }
        }

        public static string HttpGet(string url, bool auth, string user, string password)
        {
            return Send(CreateRequest(url, "GET", auth, user, password), null, null);
        }

        /// <summary>
        /// Posts the entries form-encoded, in their order.
        /// </summary>
        public static string HttpPost(string url, List<ParEntry> pars, bool auth, string user, string password)
        {
            var parts = new List<string>();
            foreach (ParEntry p in pars)
                parts.Add(HttpUtility.UrlEncode(p.Name) + "=" + HttpUtility.UrlEncode(p.Value));
            return Send(CreateRequest(url, "POST", auth, user, password), "application/x-www-form-urlencoded", string.Join("&", parts));
        }

        public static string HttpPostJSON(string url, string json, string user, string password)
        {
            return Send(CreateRequest(url, "POST", true, user, password), "application/json", json);
        }

        private static HttpWebRequest CreateRequest(string url, string method, bool auth, string user, string password)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/xml";
            // The management interface refuses changes from clients that do not name themselves.
            request.Headers["X-Requested-By"] = "GarlaVik";
            if (auth)
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            return request;
        }

        private static string Send(HttpWebRequest request, string contentType, string body)
        {
            try
            {
                if (body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    request.ContentType = contentType;
                    // ContentLength is the byte count, not the character count, so non-ASCII text
                    // is sized correctly.
                    request.ContentLength = data.Length;
                    using (Stream s = request.GetRequestStream())
                        s.Write(data, 0, data.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string message;
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    message = reader.ReadToEnd();
                // An empty error body falls back to the WebException's own message; the original
                // stays as the inner exception.
                throw new Exception(string.IsNullOrEmpty(message) ? ex.Message : message, ex);
            }
        }
    }
}
