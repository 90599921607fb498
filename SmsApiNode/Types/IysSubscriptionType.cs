/*
 * Constant that sendSingleSms writes to the payload's type field.
 */
namespace SmsApiNode.Types
{
    public static class IysSubscriptionType
    {
        public const int Sms = 1;
    }
}
