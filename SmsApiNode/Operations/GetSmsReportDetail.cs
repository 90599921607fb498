/*
 * Request and result for the detail of one package: a PackageId with page settings go in; an Err,
 * a total count and ReportDetailItem entries come back.
 */
using System.Collections.Generic;
using SmsApiNode.Types;

namespace SmsApiNode.Operations
{
    public class GetSmsReportDetail
    {
        public long PackageId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class GetSmsReportDetailResponse
    {
        public Err Err { get; set; }
        public long TotalCount { get; set; }
        public List<ReportDetailItem> List { get; set; }
    }
}
