/*
 * Posts a cancel request for a scheduled message, identified by its caller-assigned ID, and maps
 * the JSON reply into a CancelResponse. A successful reply sets Status and clears Err. Every
 * failure, whether an error body, an HTTP error status or an exception, fills Err with a status, a
 * code and a message.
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
    public CancelResponse cancel(string apiRequest) {
      var response = new CancelResponse();
      // Err is created up front so that every failure path can fill it; only the success branch
      // sets it back to null.
      response.Err = new Err();

      var json = "";
      var responseFromServer = "";
      try {
        json = JsonSerializer.Serialize(new SmsCancelCustomId{ customID = apiRequest });
        var jsonBytes = Encoding.UTF8.GetBytes(json);

        // BaseUri is joined without a separator, so it must end with a slash.
        var request = (HttpWebRequest)WebRequest.Create(BaseUri + "sms/cancel");
        request.Method = "POST";
        request.ContentType = "application/json";
        // The authorization value is inserted verbatim, so it must already hold the encoded Basic
        // credentials.
        request.Headers.Add("Authorization", "Basic " + authorization);
        request.Timeout = timeOut;

        var dataStream = request.GetRequestStream ();
        dataStream.Write (jsonBytes, 0, jsonBytes.Length);
        // The body has to be written and the stream closed before GetResponse sends the request.
        dataStream.Close ();

        var apiResponse = (HttpWebResponse)request.GetResponse();
        using (Stream responseStream = apiResponse.GetResponseStream()) {
          using (StreamReader dataReader = new StreamReader(responseStream)) {
            responseFromServer = dataReader.ReadToEnd();
          }
        }

        // Deserializing to object yields a JsonElement, so the dynamic calls below resolve to
        // JsonElement methods.
        dynamic document = JsonSerializer.Deserialize<System.Object>(responseFromServer);

        // If there is no usable "data" element, an "err" object is expected; a missing "err"
        // throws and ends in the general catch with status 500.
        if (document.TryGetProperty("data", out JsonElement data) && data.ValueKind != JsonValueKind.Null) {
          response.Status = data.GetProperty("status").GetInt16();
          response.Err = null;
        }
        else {
          response.Err.Status = document.GetProperty("err").GetProperty("status").GetInt16();
          response.Err.Code = document.GetProperty("err").GetProperty("code").GetString();
          response.Err.Message = document.GetProperty("err").GetProperty("message").GetString();
        }
      }
      catch (WebException webException) {
        try {
          // A non-success HTTP status arrives as a WebException, and its error body is read from
          // the exception's response.
          using (Stream responseStream = webException.Response.GetResponseStream()) {
            using (StreamReader dataReader = new StreamReader(responseStream)) {
              responseFromServer = dataReader.ReadToEnd();
             }
           }
          dynamic document = JsonSerializer.Deserialize<System.Object>(responseFromServer);

          HttpStatusCode? statusCode = (webException.Response as HttpWebResponse)?.StatusCode;
          // The real HTTP code is kept, so a 404 reply gives 404; 500 is used only when no
          // HttpWebResponse is available.
          response.Err.Status = statusCode.HasValue ? (int)statusCode : 500;
          response.Err.Code = document.GetProperty("err").GetProperty("code").GetString();
          response.Err.Message = document.GetProperty("err").GetProperty("message").GetString();
        }
        catch (Exception e) {
          response.Err.Status = 500;
          response.Err.Code = e.Message;
          response.Err.Message = e.Message;
        }
      }
      catch (Exception e) {
        response.Err.Status = 500;
        response.Err.Code = e.Message;
        response.Err.Message = e.Message;
      }

      return response;
    }
  }
}
