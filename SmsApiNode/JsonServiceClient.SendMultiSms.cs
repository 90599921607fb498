/*
 * Checks a bulk SMS request in a fixed order and returns a 400 error on the first rule it breaks.
 * It then maps the request to an Sms body, posts it as JSON to BaseUri plus "sms/create" with a
 * Basic Authorization header, and reads the reply. Success yields the data.pkgID as PackageId with
 * Err cleared. A rejected call yields the err status, code and message from the service, and any
 * other failure gives status 500 with the exception message.
 */
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Text;
using SmsApiNode.Operations;
using SmsApiNode.Types;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        public SendMultiSmsResponse sendMultiSms(SendMultiSms apiRequest)
        {

            JsonElement root = default;
            // Err is created up front so every early return and catch block only fills its fields;
            // it is set to null only on success.
            var _response = new SendMultiSmsResponse();
            _response.Err = new Err();
            // Whitespace-only content counts as empty, because it is trimmed before the
            // comparison.
            if (apiRequest.Content == null || apiRequest.Content.Trim().Equals(""))
            {
                _response.Err.Status = 400;
                _response.Err.Code = "Sms içeriği boş olamaz.";
                _response.Err.Message = "Sms içeriği boş olamaz.";
                return _response;
            }


            if (apiRequest.Numbers == null || apiRequest.Numbers.Count == 0)
            {
                _response.Err.Status = 400;
                _response.Err.Code = "Bad Request!";
                _response.Err.Message = "Sms göndermek için en az 1 kişi olmalı!";
                return _response;
            }

            if (apiRequest.Validity != 0)
            {
                if (apiRequest.Validity < 60 || 1440 < apiRequest.Validity)
                {
                    _response.Err.Status = 400;
                    _response.Err.Code = "Bad Request!";
                    _response.Err.Message = "Validity 60 ile 1440 arasında değerler alabilir";
                    return _response;
                }
            }




            if (apiRequest.Title == null || apiRequest.Title.Equals(""))
            {
                apiRequest.Title = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
            }

            if (apiRequest.Title.Length < 5 || 50 < apiRequest.Title.Length)
            {
                _response.Err.Status = 400;
                _response.Err.Code = "Bad Request!";
                _response.Err.Message = "Title 5 ile 50 karakter arası değerler alabilir";
                return _response;
            }

            if (apiRequest.PeriodicSettings != null)
            {
                apiRequest.PeriodicSettings.periodType = 0;

                if (apiRequest.PeriodicSettings.interval < 1)
                {
                    _response.Err.Status = 400;
                    _response.Err.Code = "Bad Request!";
                    _response.Err.Message = "PeriodicSettings interval değerini kontol ediniz";
                    return _response;
                }

                // The amount must be a positive multiple of 1000. For example, 1000 and 3000 pass,
                // while 500 and 1500 are rejected.
                if (apiRequest.PeriodicSettings.amount < 1000 || apiRequest.PeriodicSettings.amount % 1000 != 0)
                {
                    _response.Err.Status = 400;
                    _response.Err.Code = "Bad Request!";
                    _response.Err.Message = "PeriodicSettings amount değeri 1000 ve katlarını alabilir";
                    return _response;
                }
            }

            string requestJsonText = "";
            string responseJsonText = "";
            try
            {
                var request = new Sms
                {
                    content = apiRequest.Content,
                    encoding = apiRequest.Encoding,
                    numbers = apiRequest.Numbers,
                    sender = apiRequest.Sender,
                    periodicSettings = apiRequest.PeriodicSettings,
                    pushSettings = apiRequest.PushSettings,
                    title = apiRequest.Title
                };
                request.validity = apiRequest.Validity == 0 ? 60 : apiRequest.Validity;
                request.commercial = apiRequest.Commercial;
                request.skipAhsQuery = apiRequest.SkipAhsQuery;
                request.type = IysSubscriptionType.Sms;
                // Empty gateway and custom id strings become null rather than empty values.
                request.gateway = string.IsNullOrEmpty(apiRequest.Gateway) ? null : apiRequest.Gateway;
                // A sending date is sent only when it is later than DateTime.MinValue, formatted
                // to the minute in 24-hour time; otherwise the field is null.
                request.sendingDate = apiRequest.SendingDate != null && DateTime.MinValue < apiRequest.SendingDate ? apiRequest.SendingDate.Value.ToString("yyyy-MM-dd HH:mm") : null;
                request.sendingType = 1;
                request.customID = string.IsNullOrEmpty(apiRequest.CustomId) ? null : apiRequest.CustomId;
                requestJsonText = JsonSerializer.Serialize(request);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(requestJsonText);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/create");
                req.Method = "POST";
                req.ContentType = "application/json";

                // BaseUri, authorization and timeOut are instance values shared by the client's
                // calls; authorization is placed after "Basic " as given.
                req.Headers.Add("Authorization", "Basic " + authorization);
                req.Timeout = timeOut;
                Stream stream = req.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();


                using (Stream responseStream = ((HttpWebResponse)req.GetResponse()).GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    responseJsonText = reader.ReadToEnd();
                }
                // Deserializing to object gives a JsonElement, and dynamic dispatch lets
                // TryGetProperty and GetProperty be called on it directly.
                dynamic res = JsonSerializer.Deserialize<object>(responseJsonText);
             

                // A present, non-null data property marks success. Otherwise the reply must carry
                // err.status, err.code and err.message, or the lookups throw and the general catch
                // reports 500.
                if (res.TryGetProperty("data", out root) && root.ValueKind != JsonValueKind.Null)
                {
                    _response.PackageId = root.GetProperty("pkgID").GetInt32();
                    _response.Err = null;
                }
                else
                {


                    // The status is read as a 16-bit integer and widened to int.
                    _response.Err.Status = res.GetProperty("err").GetProperty("status").GetInt16();
                    _response.Err.Code = res.GetProperty("err").GetProperty("code").GetString();
                    _response.Err.Message = res.GetProperty("err").GetProperty("message").GetString();

                }
            }
            catch (WebException webex)
            {
                try
                {
                    // A non-success HTTP status or a network failure lands here. The error body is
                    // parsed for err.code and err.message, while the status comes from the HTTP
                    // response.
                    using (Stream responseStream = webex.Response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        responseJsonText = reader.ReadToEnd();
                    }
                    var json = JsonSerializer.Deserialize<dynamic>(responseJsonText);
                    var httpStatusCode = (webex.Response as HttpWebResponse)?.StatusCode;
                    // The status falls back to 500 when the response is not an HttpWebResponse.
                    _response.Err.Status = (httpStatusCode != null) ? (int)httpStatusCode : 500;
                    _response.Err.Code = json.GetProperty("err").GetProperty("code").GetString();
                    _response.Err.Message = json.GetProperty("err").GetProperty("message").GetString();
                }
                catch (Exception ex)
                {
                    // This inner catch covers a missing response or a body without the expected
                    // err fields, and reports the exception message as both code and message.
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
