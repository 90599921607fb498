/*
 * Fetches the account's sender gateways with an authenticated GET and turns the JSON reply into a
 * GetGatewaysResponse. getGateways builds the request from BaseUri, authorization and timeOut. It
 * then either fills Gateways and clears Err, or fills Err from the reply's err object. Every
 * failure, including HTTP error statuses, ends in a filled Err rather than a thrown exception.
 */
using SmsApiNode.Operations;
using SmsApiNode.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;

namespace SmsApiNode
{
	public partial class JsonServiceClient
	{
		/// <summary>
		/// Used as the request timeout, in milliseconds.
		/// </summary>
		int timeOut = 30000;

		public GetGatewaysResponse getGateways()
		{
            var response = new GetGatewaysResponse();
            // Err exists from the start so every error branch can write to it; it becomes null
            // only on success.
            response.Err = new Err();

			string result = "";
			try
            {
                // The path is appended directly, so BaseUri needs a trailing slash.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(this.BaseUri + "sms/list-gateway");
                webRequest.Method = "GET";
                webRequest.ContentType = "application/json";
                // The value is sent as is after "Basic ", so authorization must already be the
                // encoded credentials.
                webRequest.Headers.Add("Authorization", "Basic " + authorization);
                webRequest.Timeout = timeOut;
                HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        result = streamReader.ReadToEnd();
                    }
                }

                dynamic responseObject = JsonSerializer.Deserialize<dynamic>(result);
                // Only a non-null data property counts as success; data: null or a missing data
                // property is read as an error body, and a missing err there throws and ends as
                // status 500.
                if (responseObject.TryGetProperty("data", out JsonElement dataElement) && dataElement.ValueKind != JsonValueKind.Null)
                {
					response.Gateways = new List<Gateway>();
                    // Each entry needs all six properties with matching JSON types, or the call
                    // ends with status 500.
                    var dataEnumerator = dataElement.GetProperty("list").EnumerateArray();
                    foreach (var itemValue in dataEnumerator)
                    {
                        var item = new Gateway
                        {
                            Uuid = itemValue.GetProperty("uuid").GetString(),
                            SmsType = itemValue.GetProperty("smsType").GetInt16(),
                            Operator = itemValue.GetProperty("operator").GetInt16(),
                            SubProvider = itemValue.GetProperty("subProvider").GetInt16(),
                            IsOTP = itemValue.GetProperty("isOTP").GetBoolean(),
                            SimChangeControl = itemValue.GetProperty("simChangeControl").GetBoolean()
                        };
						response.Gateways.Add(item);
                    }
					response.Err = null;
				}
                else 
				{
					response.Err.Status = responseObject.GetProperty("err").GetProperty("status").GetInt16();
					response.Err.Code = responseObject.GetProperty("err").GetProperty("code").GetString();
					response.Err.Message = responseObject.GetProperty("err").GetProperty("message").GetString();
				}
			}
            catch (WebException wEx)
            {
				try 
                {
					// wEx.Response is null when no reply arrived, such as on a timeout; that
					// throws here and the inner catch reports 500.
					using (Stream stream = wEx.Response.GetResponseStream())
					{
						using (StreamReader streamReader = new StreamReader(stream))
						{
							result = streamReader.ReadToEnd();
						}
					}

					dynamic responseObject = JsonSerializer.Deserialize<dynamic>(result);
    				HttpStatusCode? statusCode = (wEx.Response as HttpWebResponse)?.StatusCode;
					// Status comes from the HTTP status line, not the body.
					response.Err.Status = statusCode.HasValue ? (int)statusCode.Value : 500;
					response.Err.Code = responseObject.GetProperty("err").GetProperty("code").GetString();
					response.Err.Message = responseObject.GetProperty("err").GetProperty("message").GetString();
				}
				catch (Exception ex) 
				{
					response.Err.Status = 500;
					response.Err.Code = ex.Message;
					response.Err.Message = ex.Message;
				}
			}
            catch (Exception ex)
            {
                response.Err.Status = 500;
                response.Err.Code = ex.Message;
                response.Err.Message = ex.Message;
            }

			return response;
		}
	}
}
