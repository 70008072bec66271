using System.Text;

namespace DradaTo.GalraRel
{
    class ANet_xcmdhelper
    {
        /// <summary>
        /// One command line an endpoint, "cmd host >> outfile".
        /// </summary>
        public static void xcmd_ping(StringBuilder sb, string outfile, string cmd, ANet_endp_bulk bulk)
        {
            foreach (ANet_endp_one arap in bulk.list_endpoint)
            {
                sb.AppendLine(cmd + " " + arap.saddr + " >> " + outfile);
            }
        }

        /// <summary>
        /// The hosts file path and the "ip name" lines to add to it by hand.
        /// </summary>
        public static void xcmd_help(StringBuilder sb, string hostsPath, ANet_endp_bulk bulk)
        {
            sb.AppendLine(hostsPath + "hosts");
            foreach (ANet_endp_one arap in bulk.list_endpoint)
            {
                if (arap.isactive)
                {
                    sb.AppendLine(arap.sip + " " + arap.saddr);
                }
            }
        }
    }
}
