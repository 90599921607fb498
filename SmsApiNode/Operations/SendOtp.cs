/*
 * Request and result for an OTP send to one Number. Unlike SendSingleSms, it adds TrustDate and
 * has no Title, Gateway, SendingDate or SkipAhsQuery. The result is an Err with a PackageId.
 */
using System;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class SendOtp
    {
        public long Number { get; set; }
        public string Sender { get; set; }
        public string Content { get; set; }
        public int Validity { get; set; }
        public int Encoding { get; set; }
        public bool Commercial { get; set; }
        public PushSettings PushSettings { get; set; }
        public DateTime? TrustDate { get; set; }
        public string CustomId { get; set; }
    }

    public class SendOtpResponse
    {
        public Err Err { get; set; }
        public int PackageId { get; set; }
    }
}
