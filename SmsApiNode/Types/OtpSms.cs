/*
 * Payload shape for an OTP send, with lowercase property names; trustDate is a string here, unlike
 * the DateTime? in SendOtp.
 */
namespace SmsApiNode.Types
{
    public class OtpSms
    {
        public long number { get; set; }
        public string sender { get; set; }
        public string content { get; set; }
        public int validity { get; set; }
        public int encoding { get; set; }
        public bool commercial { get; set; }
        public PushSettings pushSettings { get; set; }
        public string trustDate { get; set; }
        public string customID { get; set; }
    }
}
