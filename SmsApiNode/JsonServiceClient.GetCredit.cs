/*
 * Fetches the account's remaining credit by posting an empty JSON body to BaseUri plus
 * "user/credit" with a Basic Authorization header, then parses the reply as JSON. A non-null
 * "data" object fills Credit and clears Err; otherwise Err is filled from the reply's "err"
 * object. Error replies raised as WebException are parsed the same way, but Status comes from the
 * HTTP status code. Any other failure becomes status 500 with the exception message as both code
 * and message.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Text.Json;

namespace SmsApiNode
{
  public partial class JsonServiceClient
    {
        public Operations.GetCreditResponse getCredit()
        {
            Operations.GetCreditResponse response = new Operations.GetCreditResponse();
            // Created before the request so every failure path can fill it; only the success
            // branch sets it to null.
            response.Err = new Types.Err();
            string result = "";
            try
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes("");
                // Plain concatenation, so BaseUri must end with its own path separator.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BaseUri + "user/credit");
                req.Method = "POST";
                req.ContentType = "application/json";
                req.Headers.Add("Authorization", "Basic " + this.authorization);
                req.Timeout = this.timeOut;
                Stream dataStream = req.GetRequestStream();
                dataStream.Write(data, 0, data.Length);
                dataStream.Close();
                using (Stream responses = req.GetResponse().GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(responses))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                // Deserializing to dynamic yields a JsonElement, so the property calls below bind
                // at runtime to JsonElement methods.
                dynamic jsResponse = JsonSerializer.Deserialize<dynamic>(result);

                JsonElement jsResult;

                if (jsResponse.TryGetProperty("data",out jsResult)&& jsResult.ValueKind != JsonValueKind.Null)
                {
                   response.Credit = jsResult.GetProperty("credit").GetInt32();
                   response.Err = null;
                }
                else
                {
                    // A reply lacking "err" throws here and ends in the outer catch as status 500.
                    response.Err.Status = jsResponse.GetProperty("err").GetProperty("status").GetInt16();
                    response.Err.Code = jsResponse.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = jsResponse.GetProperty("err").GetProperty("message").GetString();

                }

            }
            catch (WebException webEx)
            {
                try
                {
                    string responseErr = "";
                    // With no HTTP response, such as a failed connection, this throws and the
                    // inner catch reports 500.
                    using (Stream responses = webEx.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responses))
                        {
                            responseErr = reader.ReadToEnd();
                        }
                    }


                    dynamic jsResponseErr = JsonSerializer.Deserialize<dynamic>(responseErr);

                    // Falls back to 500 when the response is not an HttpWebResponse.
                    response.Err.Status = (int)((webEx.Response as HttpWebResponse )?.StatusCode ?? HttpStatusCode.InternalServerError);
                    response.Err.Code = jsResponseErr.GetProperty("err").GetProperty("code").GetString();
                    response.Err.Message = jsResponseErr.GetProperty("err").GetProperty("message").GetString();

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
            // Request and parsing exceptions are all caught above, so callers check Err instead of
            // catching.
            return response;
        }

    }
}
