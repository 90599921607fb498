/*
 * Holds a single long id in a lowercase property.
 */
namespace SmsApiNode.Types
{
    public class SmsCancel
    {
        public long id { get; set; }
    }
}
