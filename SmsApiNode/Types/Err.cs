/*
 * Error fields; sendSingleSms uses Status 400 for failed checks and 500 for exceptions.
 */
namespace SmsApiNode.Types
{
    public class Err
    {
        public int Status { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
