/*
 * Builds the fixed set of network endpoints the program knows: create_list_endp adds seven ACnst
 * pairs, each joining an intranet address with a host name and starting active. The returned
 * ANet_endp_bulk is what ANet_xcmdhelper and the hosts-file update walk.
 */
using System.Collections.Generic;

namespace DradaTo.GalraRel
{
    class ANetAddr
    {
        /// <summary>
        /// One active endpoint per ACnst pair dnstr_X (host name) / dnip_X (intranet address).
        /// </summary>
        public static ANet_endp_bulk create_list_endp()
        {
            ANet_endp_bulk bulk = new ANet_endp_bulk();
            add_endp(bulk, ACnst.dnip_ssar, ACnst.dnstr_ssar);
            add_endp(bulk, ACnst.dnip_ssar_down, ACnst.dnstr_ssar_down);
            add_endp(bulk, ACnst.dnip_ssar_nid, ACnst.dnstr_ssar_nid);
            add_endp(bulk, ACnst.dnip_cpms, ACnst.dnstr_cpms);
            add_endp(bulk, ACnst.dnip_ssaa_ra, ACnst.dnstr_ssaa_ra);
            add_endp(bulk, ACnst.dnip_sset, ACnst.dnstr_sset);
            // List order follows these calls; HostsTests switches off index 6, the entry added
            // here.
            add_endp(bulk, ACnst.dnip_nocr_das, ACnst.dnstr_nocr_das);
            return bulk;
        }

        private static void add_endp(ANet_endp_bulk bulk, string sip, string saddr)
        {
            ANet_endp_one one = new ANet_endp_one();
            one.sip = sip;
            one.saddr = saddr;
            // xcmd_help skips inactive entries, while xcmd_ping lists every entry regardless of
            // the flag.
            one.isactive = true;
            bulk.list_endpoint.Add(one);
        }
    }

    public class ANet_endp_bulk
    {
        public List<ANet_endp_one> list_endpoint = new List<ANet_endp_one>();
    }

    public class ANet_endp_one
    {
        public string sip; //intranet address
        public string saddr; //host name
        public bool isactive;
    }
}
