/*
 * Identifies supported scanner models by fixed numbers grouped by brand: a first family at 1–5,
 * then one brand per hundred-block starting at 100, 200 and 300. Values are explicit, so inserting
 * or reordering members never renumbers the others.
 */
namespace ZenlaVio
{
    /// <summary>
    /// 使用到的掃描器類型
    /// </summary>
    public enum ScannerType { 

        /// <summary>
        /// Zero, so a default ScannerType means no scanner is chosen.
        /// </summary>
        None = 0,

        SollaNo_A6_7P3 = 1,
        SollaNo_A6_73F = 2,
        SollaNo_A6_73C = 3,
        SollaNo_A8 = 4,
        SollaNo_A8_Plus = 5,

        // Sanwa
        Sanwa_Fireball = 100,
        Sanwa_WCD601 = 101,
        //Avision
        Avision_AV176U = 200,
        Avision_AV176_Plus = 201,
        Avision_AD215 = 202,
        Avision_AD225 = 203,
        Avision_AD230 = 204,
        Avision_AD240 = 205,
        Avision_AD250 = 206,
        Avision_AD280 = 207,
        Avision_AV332U = 208,
        Avision_AD335 = 209,
        Avision_AN335W = 210,
        Avision_AD345 = 211,
        Avision_AN360W = 212,
        Avision_AD370 = 213,

        // Kodak
        Kodak_i30_i40 = 300,
        Kodak_i940 = 301,
        Kodak_i1100WN = 302,
        Kodak_i2400 = 303,
        Kodak_i2420 = 304,
        Kodak_i2600 = 305,
        Kodak_i2620 = 306,
        Kodak_i2800 = 307,
        Kodak_i2820 = 308,
        Kodak_S2040 = 309,
        Kodak_S2050 = 310,
        Kodak_S2060w = 311,
        Kodak_S2070 = 312,
        Kodak_S2080w = 313,
    }
}
