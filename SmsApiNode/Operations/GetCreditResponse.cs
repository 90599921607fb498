/*
 * Result of a credit query: an Err and an integer Credit.
 */
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class GetCreditResponse
    {
        public Err Err { get; set; }
        public int Credit { get; set; }
    }
}
