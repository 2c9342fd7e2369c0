/*
 * Carries one device record as settable string properties, with no validation or parsing.
 */
namespace MWinDesktopUtility
{
    public class DeviceFGAPModel
    {
        public string MoleculeID { get; set; }
        public string DeviceID { get; set; }
        public string GAP { get; set; }
        /// <summary>
        /// The date range stays text; nothing here checks its format or order.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }

        public string Status { get; set; }
    }
}
