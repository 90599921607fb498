/*
 * Holds a single customID string in a lowercase property.
 */
namespace SmsApiNode.Types
{
    public class SmsCancelCustomId
    {
        public string customID { get; set; }
    }
}
