/*
 * Has no members, so when set it serializes as an empty object.
 */
namespace SmsApiNode.Types
{
    public class PushSettings
    {
    }
}
