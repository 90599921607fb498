/*
 * Validates a single-SMS request, posts it as JSON to the provider's sms/create endpoint and turns
 * every outcome into one SendSingleSmsResponse. Checks run first and return a 400 error without
 * any network call. The request is then copied into an Sms payload with defaults and fixed values,
 * serialized, and sent with a Basic Authorization header. The reply body is read either from the
 * normal response or from the WebException's response, and its data or err object fills PackageId
 * or Err. Any other exception becomes a 500 error carrying the exception message.
 */
using System;
using System.Text.Json;
using System.IO;
using System.Net;
using SmsApiNode.Operations;
using SmsApiNode.Types;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        public SendSingleSmsResponse sendSingleSms(SendSingleSms apiRequest)
        {
            // One response object serves every outcome; Err is created up front so the checks can
            // fill it, and success later sets it to null.
            var response = new SendSingleSmsResponse();
            response.Err = new Err();

            #region Validations
            // The checks run in order and the first failure returns at once, so only one error is
            // ever reported.
            if (string.IsNullOrWhiteSpace(apiRequest.Content))
            {
                response.Err.Status = 400;
                response.Err.Code = "Sms içeriği boş olamaz.";
                response.Err.Message = "Sms içeriği boş olamaz.";
                return response;
            }

            if (apiRequest.Number == 0)
            {
                response.Err.Status = 400;
                response.Err.Code = "Bad Request!";
                response.Err.Message = "Sms göndermek için en az 1 kişi olmalı!";
                return response;
            }

            // A Validity of 0 means unset and is later sent as 60; any other value must lie in
            // 60..1440 inclusive, so 30 is rejected and 1440 is accepted.
            if (apiRequest.Validity != 0)
            {
                if (apiRequest.Validity < 60 || apiRequest.Validity > 1440)
                {
                    response.Err.Status = 400;
                    response.Err.Code = "Bad Request!";
                    response.Err.Message = "Validity 60 ile 1440 arasında değerler alabilir";
                    return response;
                }
            }

            if (apiRequest.Title == null || apiRequest.Title.Equals(""))
            {
                // The default title is always 19 characters long, so it passes the 5..50 length
                // check below.
                apiRequest.Title = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
            }

            if (apiRequest.Title.Length < 5 || apiRequest.Title.Length > 50)
            {
                response.Err.Status = 400;
                response.Err.Code = "Bad Request!";
                response.Err.Message = "Title 5 ile 50 karakter arası değerler alabilir";
                return response;
            }
            #endregion



            string sendSmsSerializer = "";
            string apiResult = "";
            try
            {
                Sms sendSms = new Sms
                {
                    content = apiRequest.Content,
                    encoding = apiRequest.Encoding,
                    number = apiRequest.Number,
                    sender = apiRequest.Sender,
                    pushSettings = apiRequest.PushSettings,
                    title = apiRequest.Title
                };
                // This is where the unset Validity of 0 becomes 60.
                sendSms.validity = apiRequest.Validity == 0 ? 60 : apiRequest.Validity;
                sendSms.commercial = apiRequest.Commercial;
                sendSms.skipAhsQuery = apiRequest.SkipAhsQuery;
                sendSms.type = IysSubscriptionType.Sms;
                // Empty strings become null, so the serialized payload carries null for gateway
                // and customID instead of an empty value.
                sendSms.gateway = apiRequest.Gateway == null || apiRequest.Gateway.Equals("")
                    ? null
                    : apiRequest.Gateway;
                // The date is sent only when it is later than DateTime.MinValue, formatted with
                // 24-hour time to the minute.
                sendSms.sendingDate =
                    apiRequest.SendingDate != null && DateTime.MinValue < apiRequest.SendingDate
                        ? apiRequest.SendingDate.Value.ToString("yyyy-MM-dd HH:mm")
                        : null;
                // The type and sendingType fields are fixed here whatever the request holds.
                sendSms.sendingType = SendingType.NightDelayTimeSending;
                sendSms.customID = apiRequest.CustomId == null || apiRequest.CustomId.Equals("")
                    ? null
                    : apiRequest.CustomId;
                sendSmsSerializer = JsonSerializer.Serialize(sendSms);


                var smsPayload = System.Text.Encoding.UTF8.GetBytes(sendSmsSerializer);

                var httpWebSms = (HttpWebRequest) WebRequest.Create(BaseUri + "sms/create");
                httpWebSms.Method = "POST";
                httpWebSms.ContentType = "application/json";

                // The authorization value is appended unchanged after "Basic ".
                // HttpWebRequest.Timeout is in milliseconds.
                httpWebSms.Headers.Add("Authorization", "Basic " + authorization);
                httpWebSms.Timeout = timeOut;
                var requestBody = httpWebSms.GetRequestStream();
                requestBody.Write(smsPayload, 0, smsPayload.Length);
                requestBody.Close();


                // For a non-success HTTP status, GetResponse throws a WebException, so provider
                // errors usually arrive in the catch below rather than in the else branch.
                var httpSendSmsResponse = (HttpWebResponse) httpWebSms.GetResponse();
                using (var smsResponseData = httpSendSmsResponse.GetResponseStream())
                using (var sr = new StreamReader(smsResponseData))
                {
                    apiResult = sr.ReadToEnd();
                }
                var jsonSmsObject = JsonSerializer.Deserialize<dynamic>(apiResult);
                JsonElement jsonSmsObjectData = default(JsonElement);
                // A present, non-null data object marks success. Otherwise the err object in the
                // same body supplies the error fields.
                if (jsonSmsObject.TryGetProperty("data", out jsonSmsObjectData) && jsonSmsObjectData.ValueKind != JsonValueKind.Null)
                {
                    response.PackageId = jsonSmsObjectData.GetProperty("pkgID").GetInt32();
                    response.Err = null;
                }
                else
                {
                    // In this branch the status comes from err.status in the body, not from the
                    // HTTP status code.
                    response.Err.Status = jsonSmsObject.GetProperty("err").GetProperty("status").GetInt16();
                    response.Err.Code = jsonSmsObject.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = jsonSmsObject.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException apiError)
            {
                // When the exception carries no response, or the body is not JSON with err.code
                // and err.message, the inner catch reports status 500 with the exception message.
                try
                {
                    using (var responseData = apiError.Response.GetResponseStream())
                    using (var sr = new StreamReader(responseData))
                    {
                        apiResult = sr.ReadToEnd();
                    }

                    var jsonSmsFailureResponse = JsonSerializer.Deserialize<dynamic>(apiResult);

                    var apiErrorResponse = apiError.Response as HttpWebResponse;
                    // Status is taken from the HTTP reply when there is one, with 500 otherwise.
                    response.Err.Status = apiErrorResponse != null ? (int) apiErrorResponse.StatusCode : 500;
                    response.Err.Code = jsonSmsFailureResponse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = jsonSmsFailureResponse.GetProperty("err").GetProperty("message").GetString();
                }
                catch (Exception anException)
                {
                    response.Err.Status = 500;
                    response.Err.Code = anException.Message;
                    response.Err.Message = anException.Message;
                }
            }
            catch (Exception exJson)
            {
                // This catch covers failures outside WebException, such as serialization errors or
                // a success body that lacks data.pkgID or err.
                response.Err.Status = 500;
                response.Err.Code = exJson.Message;
                response.Err.Message = exJson.Message;
            }

            // Callers can tell success by Err being null, with PackageId set.
            return response;
        }
    }
}
