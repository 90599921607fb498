/*
 * Result of a gateway listing: an Err and a list of Gateway records.
 */
using System.Collections.Generic;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class GetGatewaysResponse
    {
        public Err Err { get; set; }
        public List<Gateway> Gateways { get; set; }
    }
}
