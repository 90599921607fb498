/*
 * Request and result for a paged report. The request carries a date range, two id lists and page
 * settings. The result holds an Err, a total count and ReportItem entries.
 */
using System;
using System.Collections.Generic;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class GetSmsReport
    {
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
        public List<long> Ids { get; set; }
        public List<string> CustomIds { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class GetSmsReportResponse
    {
        public Err Err { get; set; }
        public long TotalCount { get; set; }
        public List<ReportItem> List { get; set; }
    }
}
