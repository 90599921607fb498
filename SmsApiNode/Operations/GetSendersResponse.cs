/*
 * Result of a sender listing: an Err and a list of Sender records.
 */
using System.Collections.Generic;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class GetSendersResponse
    {
        public Err Err { get; set; }
        public List<Sender> Senders { get; set; }
    }
}
