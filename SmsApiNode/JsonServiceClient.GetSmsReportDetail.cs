/*
 * Fetches one page of the messages of one sent package and turns the outcome into a
 * GetSmsReportDetailResponse. getSmsReportDetail POSTs the package id with the page index and a
 * clamped page size as JSON to BaseUri plus "sms/list-item". A non-null "data" object fills the
 * item list and total count and clears Err; every other outcome, including HTTP errors and parse
 * failures, leaves a status code and text in Err.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Text.Json;
using SmsApiNode.Types;
using SmsApiNode.Operations;

namespace SmsApiNode
{
    public partial class JsonServiceClient
    {
        public GetSmsReportDetailResponse getSmsReportDetail(GetSmsReportDetail apiRequest)
        {
            var response = new GetSmsReportDetailResponse();
            // Err is created up front so both catch blocks can fill it; only a successful parse
            // replaces it with null.
            response.Err = new Err();

            string responseBody = "";

            try
            {
                var detail = new SmsPackageDetail
                {
                    pkgID = apiRequest.PackageId,
                    pageIndex = apiRequest.PageIndex,
                    // The same rule as getSmsReport: below 10 or above 1000 becomes 1000.
                    pageSize = apiRequest.PageSize < 10 || apiRequest.PageSize > 1000 ? 1000 : apiRequest.PageSize
                };

                var requestBytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(detail));

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/list-item");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("Authorization", "Basic " + authorization);
                httpWebRequest.Timeout = timeOut;

                var stream = httpWebRequest.GetRequestStream();
                stream.Write(requestBytes, 0, requestBytes.Length);
                stream.Close();

                using (var resultStream = ((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream())
                using (var streamReader = new StreamReader(resultStream))
                {
                    responseBody = streamReader.ReadToEnd();
                }

                dynamic parse = JsonSerializer.Deserialize<object>(responseBody);

                if (parse.TryGetProperty("data", out JsonElement data) && data.ValueKind != JsonValueKind.Null)
                {
                    response.List = new List<ReportDetailItem>();
                    // totalRecord counts the package's messages across all pages.
                    response.TotalCount = data.GetProperty("stats").GetProperty("totalRecord").GetInt64();

                    // Every field is required; a missing one ends in the outer catch with 500.
                    foreach (var item in data.GetProperty("list").EnumerateArray())
                    {
                        response.List.Add(new ReportDetailItem
                        {
                            Id = item.GetProperty("id").GetInt64(),
                            State = item.GetProperty("state").GetInt16(),
                            Credit = item.GetProperty("credit").GetInt16(),
                            Sender = item.GetProperty("sender").GetString(),
                            Target = item.GetProperty("target").GetInt64(),
                            Message = item.GetProperty("message").GetString(),
                            Error = item.GetProperty("error").GetString(),
                            SetState = item.GetProperty("setState").GetInt16(),
                            SendingDate = item.GetProperty("sendingDate").GetString(),
                            DeliveryDate = item.GetProperty("deliveryDate").GetString(),
                            ProcessingDate = item.GetProperty("processingDate").GetString()
                        });
                    }

                    response.Err = null;
                }
                else
                {
                    response.Err.Status = parse.GetProperty("err").GetProperty("status").GetInt16();
                    response.Err.Code = parse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = parse.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException w)
            {
                try
                {
                    // w.Response is null when no reply arrived; that falls to the inner catch.
                    using (var resultStream = w.Response.GetResponseStream())
                    using (var streamReader = new StreamReader(resultStream))
                    {
                        responseBody = streamReader.ReadToEnd();
                    }

                    dynamic parseError = JsonSerializer.Deserialize<object>(responseBody);
                    var statusCode = (w.Response as HttpWebResponse)?.StatusCode;

                    response.Err.Status = statusCode != null ? (int)statusCode : 500;
                    response.Err.Code = parseError.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = parseError.GetProperty("err").GetProperty("message").GetString();
                }
                catch (Exception e)
                {
                    response.Err.Status = 500;
                    response.Err.Code = e.Message;
                    response.Err.Message = e.Message;
                }
            }
            catch (Exception e)
            {
                response.Err.Status = 500;
                response.Err.Code = e.Message;
                response.Err.Message = e.Message;
            }

            return response;
        }
    }
}
