/*
 * Result of a cancel call: an Err and an integer Status.
 */
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class CancelResponse
    {
        public Err Err { get; set; }
        public int Status { get; set; }
    }
}
