/*
 * Validates a dynamic bulk SMS request, fills in defaults, posts it as JSON to the service's
 * sms/create endpoint and maps the reply onto a SendDynamicSmsResponse. Every failure is reported
 * through the response's Err object rather than thrown, whether it comes from local validation, an
 * HTTP error status or an exception. A successful call returns the package ID with Err set to
 * null. The checks may change the caller's request object, because an empty Title and the periodic
 * settings' periodType are overwritten in place.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Text.Json;
using SmsApiNode.Operations;
using SmsApiNode.Types;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        /// <summary>
        /// The checks run in a fixed order, and the first one that fails returns at once with
        /// status 400 and nothing sent.
        /// </summary>
        public SendDynamicSmsResponse sendDynamicSms(SendDynamicSms apiRequest)
        {
            // Typed dynamic so that TryGetProperty and GetProperty on the JsonElement returned by
            // Deserialize<object> are resolved at runtime through Microsoft.CSharp.
            dynamic data;
            SendDynamicSmsResponse apiResponse = new SendDynamicSmsResponse();
            // Err is created up front so every early return and catch block can fill it in without
            // a null check.
            apiResponse.Err = new Err();

            string postData = "", response = "";

            if(apiRequest.Numbers == null || apiRequest.Numbers.Count == 0)
            {
                apiResponse.Err.Status = 400;
                apiResponse.Err.Code = "Bad Request!";
                apiResponse.Err.Message = "Sms göndermek için en az 1 kişi olmalı!";
                return apiResponse;
            }

            // Zero means unset and skips the range check; the payload then sends 60 instead.
            if (apiRequest.Validity != 0)
            {
                if(apiRequest.Validity < 60 || apiRequest.Validity > 1440)
                {
                    apiResponse.Err.Status = 400;
                    apiResponse.Err.Code = "Bad Request!";
                    apiResponse.Err.Message = "Validity 60 ile 1440 arasında değerler alabilir";
                    return apiResponse;
                }
            }

            if (apiRequest.Title == null || apiRequest.Title.Equals(""))
            {
                // The generated timestamp is 19 characters long, so it always passes the 5 to 50
                // length check below.
                apiRequest.Title = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
            }

            if(apiRequest.Title.Length < 5 || apiRequest.Title.Length > 50)
            {
                apiResponse.Err.Status = 400;
                apiResponse.Err.Code = "Bad Request!";
                apiResponse.Err.Message = "Title 5 ile 50 karakter arası değerler alabilir";
                return apiResponse;
            }

            if (apiRequest.PeriodicSettings != null)
            {
                // Overwrites periodType on the caller's own settings object before it is
                // serialized.
                apiRequest.PeriodicSettings.periodType = 0;

                if(apiRequest.PeriodicSettings.interval < 1)
                {
                    apiResponse.Err.Status = 400;
                    apiResponse.Err.Code = "Bad Request!";
                    apiResponse.Err.Message = "PeriodicSettings interval değerini kontol ediniz";
                    return apiResponse;
                }

                
                // Amount must be a positive multiple of 1000: 3000 passes, while 2500 fails the
                // remainder test and 500 fails the minimum.
                if (apiRequest.PeriodicSettings.amount < 1000 || apiRequest.PeriodicSettings.amount % 1000 != 0)
                {
                    apiResponse.Err.Status = 400;
                    apiResponse.Err.Code = "Bad Request!";
                    apiResponse.Err.Message = "PeriodicSettings amount değeri 1000 ve katlarını alabilir";
                    return apiResponse;
                }
            }

            try
            {
                // type and sendingType are always sent as 1 and 2. Empty Gateway and CustomId
                // values become null, and SendingDate is sent in 24-hour format only when it is
                // set and later than DateTime.MinValue.
                SmsMulti postDataObject = new SmsMulti
                {
                    content = apiRequest.Content,
                    encoding = apiRequest.Encoding,
                    numbers = apiRequest.Numbers,
                    sender = apiRequest.Sender,
                    periodicSettings = apiRequest.PeriodicSettings,
                    pushSettings = apiRequest.PushSettings,
                    title = apiRequest.Title,

                    validity = apiRequest.Validity == 0 ? 60 : apiRequest.Validity,
                    commercial = apiRequest.Commercial,
                    skipAhsQuery = apiRequest.SkipAhsQuery,
                    type = IysSubscriptionType.Sms,
                    gateway = apiRequest.Gateway == null || apiRequest.Gateway.Equals("") ? null : apiRequest.Gateway,
                    sendingDate = (apiRequest.SendingDate != null && DateTime.MinValue < apiRequest.SendingDate) ? ((DateTime)apiRequest.SendingDate).ToString("yyyy-MM-dd HH:mm") : null,
                    sendingType = 2,
                    customID = apiRequest.CustomId == null || apiRequest.CustomId.Equals("") ? null : apiRequest.CustomId
                };

                postData = JsonSerializer.Serialize(postDataObject);
                Byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                WebRequest webrequest = WebRequest.Create(BaseUri + "sms/create");
                webrequest.Method = "POST";
                webrequest.ContentType = "application/json";
                webrequest.Headers.Add("Authorization", "Basic " + authorization);
                webrequest.Timeout = timeOut;

                Stream postStream = webrequest.GetRequestStream();
                postStream.Write(byteArray, 0, byteArray.Length);
                postStream.Close();

                // A non-success HTTP status makes GetResponse throw a WebException, which is
                // handled below, so this path normally sees only success responses.
                HttpWebResponse httpWebResponse = (HttpWebResponse)webrequest.GetResponse();
                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        response = reader.ReadToEnd();
                    }
                }

                data = JsonSerializer.Deserialize<object>(response);

                JsonElement obj = default;
                // A present, non-null data property marks success; otherwise the error details are
                // read from the err object in the same body.
                if (data.TryGetProperty("data", out obj) && obj.ValueKind != JsonValueKind.Null)
                {
                    apiResponse.PackageId = obj.GetProperty("pkgID").GetInt32();
                    // Callers can test Err for null to tell success from failure.
                    apiResponse.Err = null;
                }
                else
                {
                    apiResponse.Err.Status = data.GetProperty("err").GetProperty("status").GetInt16();
                    apiResponse.Err.Code = data.GetProperty("err").GetProperty("code").GetString();
                    apiResponse.Err.Message = data.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException webException)
            {
                try
                {
                    using (Stream stream = webException.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            response = reader.ReadToEnd();
                        }
                    }

                    // The error body is expected to carry err.code and err.message. The status
                    // comes from the HTTP response itself, falling back to 500 when the response
                    // is not an HttpWebResponse.
                    data = JsonSerializer.Deserialize<object>(response);
                    HttpStatusCode? code = (webException.Response as HttpWebResponse)?.StatusCode;
                    apiResponse.Err.Status = code == null ? 500 : (int)code;
                    apiResponse.Err.Code = data.GetProperty("err").GetProperty("code").GetString();
                    apiResponse.Err.Message = data.GetProperty("err").GetProperty("message").GetString();
                        
                }
                catch (Exception error)
                {
                    // Reached when the error body cannot be read or parsed, or when the exception
                    // carries no response; the exception message fills both Code and Message.
                    apiResponse.Err.Status = 500;
                    apiResponse.Err.Code = error.Message;
                    apiResponse.Err.Message = error.Message;
                }
            }
            catch (Exception error)
            {
                // Any other failure, such as a connection or serialization error, is reported the
                // same way with status 500.
                apiResponse.Err.Status = 500;
                apiResponse.Err.Code = error.Message;
                apiResponse.Err.Message = error.Message;
            }

            return apiResponse;
        }
    }
}
