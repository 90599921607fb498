/*
 * Request and result for a send whose Numbers are SmsItem entries, each with its own nr and msg.
 * It has the other fields of SendMultiSms, including PeriodicSettings. The result carries an Err
 * and a PackageId.
 */
using System;
using System.Collections.Generic;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class SendDynamicSms
    {
        public string Content { get; set; }
        public List<SmsItem> Numbers { get; set; }
        public string Sender { get; set; }
        public string Title { get; set; }
        public int Validity { get; set; }
        public int Encoding { get; set; }
        public PeriodicSettings PeriodicSettings { get; set; }
        public PushSettings PushSettings { get; set; }
        public bool Commercial { get; set; }
        public bool SkipAhsQuery { get; set; }
        public string Gateway { get; set; }
        public DateTime? SendingDate { get; set; }
        public string CustomId { get; set; }
    }

    public class SendDynamicSmsResponse
    {
        public Err Err { get; set; }
        public int PackageId { get; set; }
    }
}
