/*
 * One package row of GetSmsReportResponse. It holds ids, type, state, title, content, sender,
 * encoding, validity and an integer IsScheduled, keeps its dates as strings, and puts its counts
 * in Statictics.
 */
namespace SmsApiNode.Types
{
    public class ReportItem
    {
        public long Id { get; set; }
        public string CustomId { get; set; }
        public int Type { get; set; }
        public string Uuid { get; set; }
        public int State { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Sender { get; set; }
        public int Encoding { get; set; }
        public int Validity { get; set; }
        public int IsScheduled { get; set; }
        public string SendingDate { get; set; }
        public string ProcessingDate { get; set; }
        public Statictics Statictics { get; set; }
    }
}
