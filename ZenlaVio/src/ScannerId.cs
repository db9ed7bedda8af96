/*
 * One row per ScannerType: the USB vendor and product ids in the hex that Windows shows in device
 * instance ids, the TWAIN data source name, and the group that decides how ScanControl drives it.
 */
using System.Collections.Generic;

namespace ZenlaVio
{
    /// <summary>
    /// Every lookup reads a table that Init fills once. A lookup made before Init finds no row and
    /// gives null ids, a null name or false.
    /// </summary>
    internal static class ScannerId
    {
        enum Group
        {
            Twain,      // Card scanner through TWAIN
            A6SDK,      // Card scanner through the A6 SDK
            A8,         // A8 card scanner through TWAIN, calibrates itself
            Adf         // Document feeder through TWAIN: duplex, no page size, output to a folder
        }

        class Row
        {
            public string Vendor;
            public string Product;
            public string DataSource;
            public Group Group;
        }

        /// <summary>
        /// Written only inside Init, under its lock. The lookups take no lock and rely on Init
        /// having run first.
        /// </summary>
        static readonly Dictionary<ScannerType, Row> rows = new Dictionary<ScannerType, Row>();

        static void Add(ScannerType type, string vendor, string product, Group group)
        {
            // Every underscore becomes a space, so Avision_AD215 gives "Avision AD215" and
            // Kodak_i30_i40 gives "Kodak i30 i40". Adding a type a second time replaces its row.
            rows[type] = new Row { Vendor = vendor, Product = product, DataSource = type.ToString().Replace('_', ' '), Group = group };
        }

        public static void Init()
        {
            lock (rows)
            {
                // A filled table means Init has already run, so repeated calls return at once and
                // add no rows twice.
                if (rows.Count > 0) return;

                // The ids are four hex digits each. Win32 upper-cases both sides before comparing,
                // so their case does not matter.
                Add(ScannerType.SollaNo_A6_7P3, "046A", "045F", Group.Twain);
                Add(ScannerType.SollaNo_A6_73F, "046A", "045D", Group.A6SDK);
                Add(ScannerType.SollaNo_A6_73C, "046A", "045E", Group.A6SDK);
                Add(ScannerType.SollaNo_A8, "046A", "0460", Group.A8);
                Add(ScannerType.SollaNo_A8_Plus, "046A", "0461", Group.A8);

                Add(ScannerType.Sanwa_Fireball, "0F4D", "0100", Group.Twain);
                Add(ScannerType.Sanwa_WCD601, "0F4D", "0101", Group.Twain);

                Add(ScannerType.Avision_AV176U, "0638", "2A00", Group.Twain);
                Add(ScannerType.Avision_AV176_Plus, "0638", "2A01", Group.Twain);
                Add(ScannerType.Avision_AD215, "0638", "2A02", Group.Adf);
                Add(ScannerType.Avision_AD225, "0638", "2A03", Group.Adf);
                Add(ScannerType.Avision_AD230, "0638", "2A04", Group.Adf);
                Add(ScannerType.Avision_AD240, "0638", "2A05", Group.Adf);
                Add(ScannerType.Avision_AD250, "0638", "2A06", Group.Adf);
                Add(ScannerType.Avision_AD280, "0638", "2A07", Group.Adf);
                Add(ScannerType.Avision_AV332U, "0638", "2A08", Group.Twain);
                Add(ScannerType.Avision_AD335, "0638", "2A09", Group.Adf);
                Add(ScannerType.Avision_AN335W, "0638", "2A0A", Group.Adf);
                Add(ScannerType.Avision_AD345, "0638", "2A0B", Group.Adf);
                Add(ScannerType.Avision_AN360W, "0638", "2A0C", Group.Adf);
                Add(ScannerType.Avision_AD370, "0638", "2A0D", Group.Adf);

                Add(ScannerType.Kodak_i30_i40, "040A", "6000", Group.Adf);
                Add(ScannerType.Kodak_i940, "040A", "6001", Group.Adf);
                Add(ScannerType.Kodak_i1100WN, "040A", "6002", Group.Adf);
                Add(ScannerType.Kodak_i2400, "040A", "6003", Group.Adf);
                Add(ScannerType.Kodak_i2420, "040A", "6004", Group.Adf);
                Add(ScannerType.Kodak_i2600, "040A", "6005", Group.Adf);
                Add(ScannerType.Kodak_i2620, "040A", "6006", Group.Adf);
                Add(ScannerType.Kodak_i2800, "040A", "6007", Group.Adf);
                Add(ScannerType.Kodak_i2820, "040A", "6008", Group.Adf);
                Add(ScannerType.Kodak_S2040, "040A", "6009", Group.Adf);
                Add(ScannerType.Kodak_S2050, "040A", "600A", Group.Adf);
                Add(ScannerType.Kodak_S2060w, "040A", "600B", Group.Adf);
                Add(ScannerType.Kodak_S2070, "040A", "600C", Group.Adf);
                Add(ScannerType.Kodak_S2080w, "040A", "600D", Group.Adf);
            }
        }

        /// <summary>
        /// A type with no row, such as ScannerType.None, gives (null, null). Win32.FindUsbDevice
        /// skips such types by their empty product.
        /// </summary>
        public static (string vendor, string product) GetUsbId(ScannerType type)
        {
            return rows.TryGetValue(type, out var row) ? (row.Vendor, row.Product) : (null, null);
        }

        public static string GetDataSourceName(ScannerType type)
        {
            return rows.TryGetValue(type, out var row) ? row.DataSource : null;
        }

        /// <summary>
        /// An unknown type belongs to no group, so all three checks answer false. A Group.Twain
        /// type also answers false to all three, and that is how it shows as the plain TWAIN case.
        /// </summary>
        static bool IsGroup(ScannerType type, Group group)
        {
            return rows.TryGetValue(type, out var row) && row.Group == group;
        }

        public static bool IsA6SDK(ScannerType type)
        {
            return IsGroup(type, Group.A6SDK);
        }

        public static bool IsA8(ScannerType type)
        {
            return IsGroup(type, Group.A8);
        }

        public static bool IsAdf(ScannerType type)
        {
            return IsGroup(type, Group.Adf);
        }
    }
}
