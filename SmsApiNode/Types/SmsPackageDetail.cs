/*
 * Holds a pkgID with page index and size, in lowercase property names.
 */
namespace SmsApiNode.Types
{
    public class SmsPackageDetail
    {
        public long pkgID { get; set; }
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
    }
}
