/*
 * Entry of SendDynamicSms.Numbers and SmsMulti.numbers: a long nr and a string msg.
 */
namespace SmsApiNode.Types
{
    public class SmsItem
    {
        public long nr { get; set; }
        public string msg { get; set; }
    }
}
