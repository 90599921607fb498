/*
 * Sender record listed by GetSendersResponse: Title, Uuid and an integer Status.
 */
namespace SmsApiNode.Types
{
    public class Sender
    {
        public string Title { get; set; }
        public string Uuid { get; set; }
        public int Status { get; set; }
    }
}
