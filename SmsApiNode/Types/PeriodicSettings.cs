/*
 * Three integer settings carried by the multi and dynamic send requests.
 */
namespace SmsApiNode.Types
{
    public class PeriodicSettings
    {
        public int periodType { get; set; }
        public int interval { get; set; }
        public int amount { get; set; }
    }
}
