/*
 * Sends an authenticated POST with an empty JSON body to the gateway's sender-list endpoint, reads
 * the reply as text and maps it into a GetSendersResponse. A reply carrying a non-null data object
 * fills Senders from data.list and clears Err. Any other reply, HTTP error or exception leaves
 * Senders unset and fills Err with a status, code and message, so callers check Err for null
 * rather than catching.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text;
using System.Net;
using System.Collections.Generic;
using SmsApiNode.Types;
using SmsApiNode.Operations;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        
        /// <summary>
        /// Appended after "Basic " unchanged, so it must already hold the encoded credential.
        /// </summary>
        public string authorization {set; get;}
        /// <summary>
        /// The endpoint path is appended with no separator, so this must end with a slash.
        /// </summary>
        public string BaseUri { get; set; }
        public GetSendersResponse getSenders()
        {

            GetSendersResponse _response = new GetSendersResponse();
            // Err exists from the start so every failure branch can fill it; only the success
            // branch sets it to null.
            _response.Err = new Err();

            byte[] data;
            string result = "";
            dynamic parsedResponse;
            dynamic parsedError;
            JsonElement senderData = default;

            try
            {
                // The body is zero bytes, but the request stream is still opened and closed before
                // GetResponse.
                data = Encoding.UTF8.GetBytes("");
                var request = WebRequest.Create(this.BaseUri + "sms/list-sender") as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("Authorization", "Basic " + this.authorization);
                request.Timeout = this.timeOut;
                var stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                var response = (HttpWebResponse)request.GetResponse();
                using (var stream2 = response.GetResponseStream())
                {
                    using (var sr = new StreamReader(stream2))
                    {
                        result = sr.ReadToEnd();
                    }
                }

                // Deserialize<object> yields a boxed JsonElement, and dynamic dispatch calls its
                // methods at run time.
                parsedResponse = JsonSerializer.Deserialize<object>(result);
                // A missing or null data property sends control to the err branch; if err is also
                // absent, GetProperty throws and the outer catch reports status 500.
                if (parsedResponse.TryGetProperty("data", out senderData) && senderData.ValueKind != JsonValueKind.Null)
                {
                    _response.Senders = new List<Sender>();
                    foreach (var item in senderData.GetProperty("list").EnumerateArray())
                    {
                        var sender = new Sender
                        {
                            Title = item.GetProperty("title").GetString(),
                            Uuid = item.GetProperty("uuid").GetString(),
                            Status = item.GetProperty("status").GetInt16(),
                        };
                        _response.Senders.Add(sender);
                    }
                    _response.Err = null;
                }
                else
                {
                    _response.Err.Status = parsedResponse.GetProperty("err").GetProperty("status").GetInt16();
                    _response.Err.Code = parsedResponse.GetProperty("err").GetProperty("code").GetString();
                    _response.Err.Message = parsedResponse.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (System.Net.WebException wex)
            {
                try
                {
                    // Non-success HTTP statuses arrive here with the error JSON in the body; when
                    // no response exists, as on a timeout, the inner catch reports 500.
                    using (var stream = wex.Response.GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            result = sr.ReadToEnd();
                        }
                    }
                    parsedError = JsonSerializer.Deserialize<object>(result);

                    HttpStatusCode? statusCode = (wex.Response as HttpWebResponse)?.StatusCode;

                    // Falls back to 500 when the response is not an HttpWebResponse.
                    _response.Err.Status = (statusCode != null) ? (int)statusCode : 500;
                    _response.Err.Code = parsedError.GetProperty("err").GetProperty("code").GetString();
                    _response.Err.Message = parsedError.GetProperty("err").GetProperty("message").GetString();
                }
                catch (Exception ex)
                {
                    _response.Err.Status = 500;
                    _response.Err.Code = ex.Message;
                    _response.Err.Message = ex.Message;
                }
            }
            catch (Exception ex)
            {
                _response.Err.Status = 500;
                _response.Err.Code = ex.Message;
                _response.Err.Message = ex.Message;
            }


            return _response;
        }
    }
}
