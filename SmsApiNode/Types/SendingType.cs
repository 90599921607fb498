/*
 * Constant that sendSingleSms always writes to the payload's sendingType field.
 */
namespace SmsApiNode.Types
{
    public static class SendingType
    {
        public const int NightDelayTimeSending = 0;
    }
}
