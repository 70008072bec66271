/*
 * Holds only compile-time constants: web addresses each paired with a display title, a numeric
 * setting, intranet host strings, a reserved network with its mask, and domain names matched by
 * suffix to mapped private addresses. Because they are const, callers compile the values in, so
 * changing one means rebuilding every caller.
 */
namespace DradaTo.GalraRel
{
    /// <summary>
    /// With no access modifier it is internal, so only its own assembly can read these constants.
    /// </summary>
    class ACnst
    {
       

        #region WEB SERVICES
        /// <summary>
        /// Each url constant has a matching _title constant with its display text, so add or rename
        /// them in pairs.
        /// </summary>
        public const string urlws_google = @"https://google.com";
        public const string urlws_google_title = "تست گوگل";

        public const string urlws_home = @"https://portal.example";
        public const string urlws_home_title = "پرتال نمونه";

        public const string urlws_contact = @"https://portal.example/contact";
        public const string urlws_contact_title = "تماس با ما";

        public const string urlws_shop = @"https://portal.example/shop";
        public const string urlws_shop_title = "فروشگاه";

        public const string urlws_helpc = @"https://portal.example/help";
        public const string urlws_helpc_title = "آموزش برنامه";

        public const int net_imetric = 1000;
        #endregion

        #region IP Intranet
        public const string url_vpnwww = @"https://www.ssar.ir/";  //ماشین هایی که به وب سایت سازمان دسترسی دارند
        public const string url_vpntext = @"ssar.ir";  //ماشین هایی که به وب سایت سازمان دسترسی دارند
        #endregion

        #region IP RESERVED

        /// <summary>
        /// Together with the mask below this network covers every address whose first two octets
        /// match it, and every dnip_ value further down falls inside it.
        /// </summary>
        public const string dnaaa_ip_10_1 = "10.1.0.0";
        public const string dnaaa_mask_ffff = "255.255.0.0";
        #endregion

        #region DNS NEW
        /// <summary>
        /// Each dnstr_ name has a dnip_ constant with the same suffix holding its mapped address.
        /// </summary>
        public const string dnstr_ssar = "ssar.ir";
        public const string dnstr_ssar_down = "downloads.ssar.ir";
        public const string dnstr_ssar_nid = "nid.ssar.ir";
        public const string dnstr_cpms = "cpms.ir";
        public const string dnstr_ssaa_ra = "ra.ssaa.ir";
        public const string dnstr_sset = "sset.ir";
        public const string dnstr_nocr_das = "das1.nocrservices.org";
        #endregion

         #region IP MAPPED

        
        public const string dnip_ssar = "10.1.86.2";
        /// <summary>
        /// Holds the same value as dnip_ssar, so both names map to one address.
        /// </summary>
        public const string dnip_ssar_down = "10.1.86.2";
        public const string dnip_ssar_nid = "10.1.16.13";
        public const string dnip_cpms = "10.1.41.10";
        public const string dnip_ssaa_ra = "10.1.86.5";
        public const string dnip_sset = "10.1.86.151";
        public const string dnip_nocr_das = "10.1.16.104";
    


        #endregion
    }
}
