/*
 * Fetches one page of delivery reports for sent SMS packages and turns the outcome into a
 * GetSmsReportResponse. getSmsReport first checks that some selector was given, then builds a
 * request body with exactly one selector (package IDs, then custom IDs, then a date range) and a
 * clamped page size. It POSTs that body as JSON and reads the reply as a dynamic JsonElement. A
 * non-null "data" object fills the item list and total count and clears Err; every other outcome,
 * including HTTP errors and parse failures, leaves a status code and text in Err.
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
        public GetSmsReportResponse getSmsReport(GetSmsReport apiRequest)
        {
            var response = new GetSmsReportResponse();
            // Err is created before any check so the validation returns and both catch blocks can
            // fill it directly; only a successful parse replaces it with null.
            response.Err = new Err();

            // DateTime.MinValue counts as "no date" here, so this rejects a request only when both
            // dates are unset and both ID lists are null or empty; setting just one date passes
            // this check.
            if (apiRequest.StartDate == DateTime.MinValue && apiRequest.FinishDate == DateTime.MinValue && ((apiRequest.Ids == null) || (apiRequest.Ids != null && apiRequest.Ids.Count == 0)) && ((apiRequest.CustomIds == null) || (apiRequest.CustomIds != null && apiRequest.CustomIds.Count == 0)))
            {
                response.Err.Status = 400;
                response.Err.Code = "Başlangıç ve bitiş tarihi yada Paket Id giriniz";
                response.Err.Message = "Başlangıç ve bitiş tarihi yada Paket Id giriniz";

                return response;
            }

            // Runs only when both ID lists are null; an empty but non-null list skips this and the
            // next date check.
            if(apiRequest.Ids == null && apiRequest.CustomIds == null && apiRequest.StartDate == apiRequest.FinishDate)
            {
                response.Err.Status = 400;
                response.Err.Code = "Başlangıç ve bitiş tarihini kontrol ediniz";
                response.Err.Message = "Başlangıç ve bitiş tarihini kontrol ediniz";

                return response;
            }

            // Equal dates were already rejected above, so in practice this catches a finish date
            // earlier than the start date.
            if(apiRequest.Ids == null && apiRequest.CustomIds == null && apiRequest.FinishDate <= apiRequest.StartDate)
            {
                response.Err.Status = 400;
                response.Err.Code = "Başlangıç tarihi bitiş tarihinden büyük olamaz";
                response.Err.Message = "Başlangıç tarihi bitiş tarihinden büyük olamaz";

                return response;
            }

            string json = "";
            string responseBody = "";

            try
            {
                var sms = new SmsPackageList();

                // Only one selector is sent: IDs win over custom IDs, and dates are used only when
                // neither list has entries.
                if (apiRequest.Ids != null && apiRequest.Ids.Count != 0)
                {
                    sms.ids = new List<long>();

                    for (var i = 0; i < apiRequest.Ids.Count; i++)
                    {
                        sms.ids.Add(apiRequest.Ids[i]);
                    }
                }
                else if (apiRequest.CustomIds != null && apiRequest.CustomIds.Count != 0)
                {
                    sms.customIDs = new List<string>();

                    for (var i = 0; i < apiRequest.CustomIds.Count; i++)
                    {
                        sms.customIDs.Add(apiRequest.CustomIds[i]);
                    }
                }
                else
                {
                    // Minute precision, so any seconds in the given dates are dropped before
                    // sending.
                    sms.startDate = apiRequest.StartDate.ToString("yyyy-MM-dd HH:mm");
                    sms.finishDate = apiRequest.FinishDate.ToString("yyyy-MM-dd HH:mm");
                }

                sms.pageIndex = apiRequest.PageIndex;

                var pageSize = apiRequest.PageSize;

                // Sizes below 10 fall back to 1000, not to 10: a page size of 0 or 5 becomes 1000,
                // 250 stays 250, and 5000 is capped at 1000.
                if (pageSize < 10)
                {
                    sms.pageSize = 1000;
                }
                else if (pageSize > 1000)
                {
                    sms.pageSize = 1000;
                }
                else
                {
                    sms.pageSize = pageSize;
                }


                json = JsonSerializer.Serialize(sms);

                var requestBytes = Encoding.UTF8.GetBytes(json);

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/list");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // The authorization value goes after the Basic scheme as given, with no encoding
                // applied here.
                httpWebRequest.Headers.Add("Authorization", "Basic " +authorization);
                // HttpWebRequest.Timeout is in milliseconds.
                httpWebRequest.Timeout = timeOut;

                // The body must be written and the stream closed before GetResponse sends the
                // request.
                var stream = httpWebRequest.GetRequestStream();
                stream.Write(requestBytes, 0, requestBytes.Length);
                stream.Close();

                // GetResponse throws WebException for non-success HTTP status codes, so those
                // replies are read in the catch below.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                using (var resultStream = httpResponse.GetResponseStream())
                {
                    using (var streamReader = new StreamReader(resultStream))
                    {
                        responseBody = streamReader.ReadToEnd();
                    }
                }

                // Deserializing to object yields a JsonElement; because parse is dynamic,
                // TryGetProperty and GetProperty bind at runtime, which needs Microsoft.CSharp.
                dynamic parse = JsonSerializer.Deserialize<object>(responseBody);

                if (parse.TryGetProperty("data", out JsonElement data) && !(data.ValueKind == JsonValueKind.Null))
                {
                    response.List = new List<ReportItem>();

                    // totalRecord counts matches across all pages, while List holds only the
                    // current page.
                    response.TotalCount = data.GetProperty("stats").GetProperty("totalRecord").GetInt64();

                    var list = data.GetProperty("list");

                    var enumerator = list.EnumerateArray();

                    var hasItem = enumerator.MoveNext();
                    
                    while (hasItem)
                    {
                        var item = enumerator.Current;

                        var customID = "";

                        // customID may be missing or null; both cases give an empty string.
                        if (item.TryGetProperty("customID", out var customIDProp) && !(customIDProp.ValueKind == JsonValueKind.Null))
                        {
                            customID = customIDProp.GetString();
                        }

                        // Every other field is required: a missing one throws
                        // KeyNotFoundException, which ends in the outer catch with status 500.
                        var reportItem = new ReportItem
                        {
                            Id = item.GetProperty("id").GetInt64(),
                            CustomId = customID,
                            Type = item.GetProperty("type").GetInt16(),
                            Uuid = item.GetProperty("uuid").GetString(),
                            State = item.GetProperty("state").GetInt16(),
                            Title = item.GetProperty("title").GetString(),
                            Encoding = item.GetProperty("encoding").GetInt16(),
                            Validity = item.GetProperty("validity").GetInt16(),
                            IsScheduled = item.GetProperty("isScheduled").GetInt16(),
                            SendingDate = item.GetProperty("sendingDate").GetString(),
                            ProcessingDate = item.GetProperty("processingDate").GetString(),
                            Statictics = new Statictics
                            {
                                Total = item.GetProperty("statistics").GetProperty("total").GetInt32(),
                                Delivered = item.GetProperty("statistics").GetProperty("delivered").GetInt32(),
                                Undelivered = item.GetProperty("statistics").GetProperty("undelivered").GetInt32(),
                                Credit = item.GetProperty("statistics").GetProperty("credit").GetInt32(),
                                RCount = item.GetProperty("statistics").GetProperty("rCount").GetInt32()
                            }                            
                        };

                        var senders = item.GetProperty("senders");

                        // Each sender overwrites the last, so Sender ends up as the final array
                        // entry; an empty array leaves it unset.
                        foreach (var sender in senders.EnumerateArray())
                        {
                            reportItem.Sender = sender.GetString();
                        }



                        response.List.Add(reportItem);
                        hasItem = enumerator.MoveNext();
                    }

                    // A null Err is how callers can tell success from failure.
                    response.Err = null;
                }
                else
                {
                    // Reached when the HTTP call succeeded but the body has no data; the server's
                    // own err object is copied.
                    response.Err.Status = parse.GetProperty("err").GetProperty("status").GetInt16();
                    response.Err.Code = parse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = parse.GetProperty("err").GetProperty("message").GetString();
                }
            }
            catch (WebException w)
            {
                try
                {
                    // w.Response is null when no reply arrived, such as on a timeout; the
                    // resulting exception falls to the inner catch.
                    using (var resultStream = w.Response.GetResponseStream())
                    {
                        using (var streamReader = new StreamReader(resultStream))
                        {
                            responseBody = streamReader.ReadToEnd();
                        }
                    }

                    dynamic parseError = JsonSerializer.Deserialize<object>(responseBody);

                    var statusCode = (w.Response as HttpWebResponse)?.StatusCode;

                    // Uses the real HTTP status when one exists, otherwise 500.
                    response.Err.Status = statusCode != null ? (int)statusCode : 500;
                    response.Err.Code = parseError.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = parseError.GetProperty("err").GetProperty("message").GetString();
                }
                catch(Exception e)
                {
                    // Also covers an error body that is not JSON or lacks err.code or err.message.
                    response.Err.Status = 500;
                    response.Err.Code = e.Message;
                    response.Err.Message = e.Message;
                }
            }
            catch(Exception e)
            {
                // Catches failures outside the HTTP error path, such as a malformed success body,
                // and reports them as 500.
                response.Err.Status = 500;
                response.Err.Code = e.Message;
                response.Err.Message = e.Message;

            }

            return response;
        }
    }
}
