/*
 * JSON body that sendSingleSms serializes and posts, with the lowercase property names used as the
 * keys. That path fills number, not numbers, and never sets periodicSettings, so both go out as
 * null.
 */
using System.Collections.Generic;

namespace SmsApiNode.Types
{
    public class Sms
    {
        public string content { get; set; }
        public int encoding { get; set; }
        public long number { get; set; }
        public List<long> numbers { get; set; }
        public string sender { get; set; }
        public PeriodicSettings periodicSettings { get; set; }
        public PushSettings pushSettings { get; set; }
        public string title { get; set; }
        public int validity { get; set; }
        public bool commercial { get; set; }
        public bool skipAhsQuery { get; set; }
        public int type { get; set; }
        public string gateway { get; set; }
        /// <summary>
        /// sendSingleSms writes text in yyyy-MM-dd HH:mm form here, or null.
        /// </summary>
        public string sendingDate { get; set; }
        public int sendingType { get; set; }
        public string customID { get; set; }
    }
}
