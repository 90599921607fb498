/*
 * Cancels one queued message batch by POSTing its number as JSON to the service's sms/cancel
 * endpoint and returns a CancelResponse. On success the batch status from the reply's data object
 * is set and Err is cleared. On any failure Err holds a status, code and message, taken from the
 * service's err object when the body can be read, or otherwise 500 with the exception text. No
 * exception leaves the method.
 */
using SmsApiNode.Types;
using SmsApiNode.Operations;
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Text.Json;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {

        /// <summary>
        /// Cancela um lote de SMSs que esteja na fila para envio.
        /// </summary>
        public CancelResponse cancel(Int64 apiRequest)
        {
            CancelResponse response = new CancelResponse();
            // Err is created up front so that every failure branch below can fill it in; only the
            // success path sets it back to null, so callers can test Err for null.
            response.Err = new Err();
            var json = "";
            var res = "";
            JsonElement data = default;

            try
            {
                dynamic fullresponse;

                var smsCancel = new SmsCancel { id = apiRequest  };

                json = JsonSerializer.Serialize(smsCancel);
                var bytes = Encoding.UTF8.GetBytes(json);

                // BaseUri is concatenated directly with the path, so it must end with its own
                // slash.
                var webRequest = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/cancel");
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                webRequest.Headers.Add("Authorization", "Basic " + this.authorization);
                webRequest.Timeout = this.timeOut;

                Stream newStream = webRequest.GetRequestStream();

                // Send the data.
                newStream.Write(bytes, 0, bytes.Length);
                newStream.Close();

                using (var dataStream = ((HttpWebResponse)webRequest.GetResponse()).GetResponseStream())
                using (var reader = new StreamReader(dataStream))
                {
                    res = reader.ReadToEnd();
                }

                // Deserializing to dynamic yields a JsonElement at run time, so the property calls
                // below bind at run time; a missing property throws and ends in the general catch
                // with status 500.
                fullresponse = JsonSerializer.Deserialize<dynamic>(res); 

                // A data member that is present but JSON null is handled like an error reply and
                // read from err.
                if (fullresponse.TryGetProperty("data", out data) && data.ValueKind != JsonValueKind.Null)
                {
                    response.Status = data.GetProperty("status").GetInt16();
                    response.Err = null;
                }
                else
                {
                    response.Err.Status = fullresponse.GetProperty("err").GetProperty("status").GetInt16();
                    response.Err.Code = fullresponse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = fullresponse.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException exw)
            {
                 try{
                    dynamic fullresponse;
                    // Non-success HTTP replies arrive here with their body; when there is no
                    // response at all, the null access falls to the inner catch.
                    using (var dataStream = exw.Response.GetResponseStream())
                    using (var reader = new StreamReader(dataStream))
                    {
                        res = reader.ReadToEnd();
                    }
                    fullresponse = JsonSerializer.Deserialize<dynamic>(res);

                    HttpStatusCode? statusCode = (exw.Response as HttpWebResponse)?.StatusCode;
                    // A response without an HTTP status code falls back to 500.
                    response.Err.Status = statusCode != null ? (int)statusCode : 500;

                    response.Err.Code = fullresponse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = fullresponse.GetProperty("err").GetProperty("message").GetString();
                }
                catch(Exception exk)
                {
                    response.Err.Status = 500;
                    response.Err.Code = exk.Message;
                    response.Err.Message = exk.Message;
                }
            }
            catch (Exception exg)
            {
                response.Err.Status = 500;
                response.Err.Code = exg.Message;
                response.Err.Message = exg.Message;
            }

            return response;
        }
    }
}
