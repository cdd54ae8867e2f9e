/*
 * Sends a synchronous HTTP request with a JSON content type, an optional bearer token and an
 * optional body, and returns the response body as a string. Network errors are rethrown as a plain
 * Exception that carries only the message.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LanriZo.Live.Common
{
    public static class RequestHelper
    {
        public static string HttpRequest(string url,
            string jsonStr = "",
            string type = "POST",
            string token = "")
        {

            // A null or empty URL throws before any request is made.
            if (string.IsNullOrEmpty(url)) throw new Exception("请求地址无效");

            string jsonString = "";
            try
            {

                HttpWebResponse httpWebResponse;


                HttpWebRequest httpWebRequest =  (HttpWebRequest)WebRequest.Create(url);

                if (!string.IsNullOrWhiteSpace(token))
                {
                    httpWebRequest.Headers.Add("Authorization", "Bearer " + token);
                    // Default credentials are attached only when a token is given.
                    httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                }

                httpWebRequest.Accept = "text/html,application/xhtml+xml,*/*";

                httpWebRequest.ContentType = "application/json";

                // The method is uppercased, so "get" becomes "GET".
                httpWebRequest.Method = type.ToUpper();

                if (!string.IsNullOrEmpty(jsonStr)) {
                    byte[] buffer = Encoding.UTF8.GetBytes(jsonStr);

                    // ContentLength is the UTF-8 byte count, not the character count; "é" counts
                    // as 2.
                    httpWebRequest.ContentLength = buffer.Length;

                    using (Stream requestStream = httpWebRequest.GetRequestStream()) requestStream.Write(buffer, 0, buffer.Length);
                }

                try
                {
                    // Error statuses make GetResponse throw WebException, which the catch below
                    // handles.
                    httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    //返回结果

                    using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                    {

                        jsonString = streamReader.ReadToEnd();

                        streamReader.Close();

                    }
                    // A non-200 success status, such as 201, throws with the body read as a JSON
                    // string.
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK) {
                        throw new Exception(JsonConvert.DeserializeObject<string>(jsonString));
                    }
                }
                catch (WebException ex)
                {
                    // The error response is closed before its message is rethrown.
                    ex.Response?.Close();
                    throw new Exception(ex.Message);
                }

                return jsonString;

            }
            catch (WebException ex)
            {

                // Catches WebException raised before the response, such as from GetRequestStream.
                throw new Exception(ex.Message);
            }

        }
    }
}
