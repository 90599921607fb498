/*
 * Sends a one-time-password SMS by copying the caller's request into a gateway model and posting
 * it as JSON with basic authentication. It returns the reply's package id, or an error filled from
 * the reply body, the HTTP status or the exception message. Every failure ends in the returned
 * object rather than propagating.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using SmsApiNode.Operations;
using SmsApiNode.Types;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        public SendOtpResponse sendOtpSms(SendOtp apiRequest)
        {
            // Err is created up front so every failure path can fill it, and it is cleared only on
            // success.
            var result = new SendOtpResponse { Err = new Err() };

            try
            {
                var model = new OtpSms
                {
                    number = apiRequest.Number,
                    sender = apiRequest.Sender,
                    content = apiRequest.Content,
                    validity = apiRequest.Validity == 0 ? 6 : apiRequest.Validity,
                    encoding = apiRequest.Encoding,
                    commercial = apiRequest.Commercial,
                    pushSettings = apiRequest.PushSettings,
                    trustDate = apiRequest.TrustDate?.ToString("yyyy-MM-dd HH:mm"),
                    customID = apiRequest.CustomId == null || apiRequest.CustomId.Equals("") ? null : apiRequest.CustomId
                };

                string data = JsonSerializer.Serialize(model);

                byte[] buffer = Encoding.UTF8.GetBytes(data);
                var serviceRequest = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/creat-otp");
                serviceRequest.Method = "POST";
                serviceRequest.ContentType = "application/json";
                serviceRequest.Headers.Add("Authorization", "Basic " + authorization);
                serviceRequest.Timeout = timeOut;
                // The body must be written and the stream closed before GetResponse is called.
                var requestStream = serviceRequest.GetRequestStream();
                requestStream.Write(buffer, 0, buffer.Length);
                requestStream.Close();

                string responseString;
                // GetResponse throws WebException for non-success HTTP statuses, which sends
                // control to the first catch.
                using (var stream = serviceRequest.GetResponse().GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    responseString = reader.ReadToEnd();
                }

                // At runtime this is a JsonElement, so the dynamic calls below resolve to
                // JsonElement methods.
                dynamic response = JsonSerializer.Deserialize<object>(responseString);

                // A reply counts as success only when "data" exists and is not JSON null.
                if (response.TryGetProperty("data", out JsonElement resultData)
                    && resultData.ValueKind != JsonValueKind.Null)
                {
                    result.PackageId = resultData.GetProperty("pkgID").GetInt32();
                    result.Err = null;
                }
                else
                {
                    // If any err property is missing or has the wrong type, the exception falls to
                    // the last catch and gives status 500.
                    result.Err.Status = response.GetProperty("err").GetProperty("status").GetInt16();
                    result.Err.Code = response.GetProperty("err").GetProperty("code").GetString();
                    result.Err.Message = response.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException ex)
            {
                try
                {
                    string webResponseString;
                    // If the exception carries no response, this throws, and the inner catch
                    // reports status 500.
                    using (var stream = ex.Response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        webResponseString = reader.ReadToEnd();
                    }

                    dynamic webResponse = JsonSerializer.Deserialize<object>(webResponseString);
                    var httpResponse = ex.Response as HttpWebResponse;

                    // The real HTTP status is used when available, with 500 as the fallback.
                    result.Err.Status = (int?)httpResponse?.StatusCode ?? 500;
                    result.Err.Code = webResponse.GetProperty("err").GetProperty("code").GetString();
                    result.Err.Message = webResponse.GetProperty("err").GetProperty("message").GetString();

                }
                catch (Exception exception)
                {
                    result.Err.Status = 500;
                    result.Err.Code = exception.Message;
                    result.Err.Message = exception.Message;
                }
            }
            catch (Exception ex)
            {
                result.Err.Status = 500;
                result.Err.Code = ex.Message;
                result.Err.Message = ex.Message;
            }

            return result;
        }
    }
}
