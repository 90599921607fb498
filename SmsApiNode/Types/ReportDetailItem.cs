/*
 * One message row of GetSmsReportDetailResponse: its Id, integer state and credit, sender and
 * target, text and error, and dates kept as strings rather than DateTime.
 */
namespace SmsApiNode.Types
{
    public class ReportDetailItem
    {
        public long Id { get; set; }
        public int State { get; set; }
        public int Credit { get; set; }
        public string Sender { get; set; }
        public long Target { get; set; }
        public string Message { get; set; }
        public string Error { get; set; }
        public int SetState { get; set; }
        public string SendingDate { get; set; }
        public string DeliveryDate { get; set; }
        public string ProcessingDate { get; set; }
    }
}
