/*
 * Gateway record held in GetGatewaysResponse: a Uuid, three integer codes and two boolean flags.
 */
namespace SmsApiNode.Types
{
    public class Gateway
    {
        public string Uuid { get; set; }
        public int SmsType { get; set; }
        public int Operator { get; set; }
        public int SubProvider { get; set; }
        public bool IsOTP { get; set; }
        public bool SimChangeControl { get; set; }
    }
}
