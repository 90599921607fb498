/*
 * Integer counts attached to each ReportItem under its Statictics property.
 */
namespace SmsApiNode.Types
{
    public class Statictics
    {
        public int Total { get; set; }
        public int Delivered { get; set; }
        public int Undelivered { get; set; }
        public int Credit { get; set; }
        public int RCount { get; set; }
    }
}
