/*
 * Lowercase counterpart of GetSmsReport's fields, but with startDate and finishDate as strings
 * rather than DateTime.
 */
using System.Collections.Generic;

namespace SmsApiNode.Types
{
    public class SmsPackageList
    {
        public List<long> ids { get; set; }
        public List<string> customIDs { get; set; }
        public string startDate { get; set; }
        public string finishDate { get; set; }
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
    }
}
