/*
 * Picks a network adapter by description prefix, reads a gateway out of the route PRINT table, and
 * points a persistent route for ACnst.dnaaa_ip_10_1 through that gateway. route_prepare runs the
 * sequence: PrintInterfaceIndex supplies the adapter index and IPv4 addresses, GetGateway or
 * GetGatewayXp parse the table into xosrout rows, and route_Delete and route_Add run route
 * commands via ExecuteSilent. StateNet carries ifId, ifGateway and iMetric between steps, so they
 * must be set before route_Add reads them. Each step logs into the caller's StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace DradaTo.GalraRel
{
    class ANet
    {
        /// <summary>
        /// Compared case-insensitively with the start of each adapter description; the first IPv4
        /// adapter matching any entry is the one used.
        /// </summary>
        static List<string> xcnnlist = new List<string>(new string[] { "SABT1", "SABT2", "SABT3", "SABT4", "xwin1", "xwin4" });

        /// <summary>
        /// route_prepare results that leave the intranet reachable: 1 routes set beside the
        /// internet, 4 the link is the default gateway (On-link).
        /// </summary>
        public static class RoType
        {
            public const int SsIn = 1;
            public const int Dg = 4;
        }

        /// <summary>
        /// Deletes only the route for ACnst.dnaaa_ip_10_1, the destination route_prepare adds
        /// persistently; endpoint routes stay as they are.
        /// </summary>
        public static void route_fresh(StringBuilder sb)
        {
            route_Delete(sb, ACnst.dnaaa_ip_10_1);
        }

        /// <summary>
        /// True only when the major version is below 6 and the minor below 2; version 5.1 gives
        /// true, 6.1 gives false.
        /// </summary>
        public static bool IsXp()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Version.Major < 6 && os.Version.Minor < 2;
        }

        /// <summary>
        /// Runs the command through cmd.exe /c with no window and blocks until it exits, pumping
        /// Windows Forms messages between one-second waits so a UI thread keeps responding. Exit
        /// code and output are not read.
        /// </summary>
        public static void ExecuteSilent(string command)
        {
            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.FileName = "cmd.exe";
            pProcess.StartInfo.Arguments = " /c " + command;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.StartInfo.LoadUserProfile = true;
            pProcess.StartInfo.RedirectStandardError = true;
            pProcess.StartInfo.RedirectStandardInput = true;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.Start();
            do
            {
                System.Windows.Forms.Application.DoEvents();
            }
            while (!pProcess.WaitForExit(1000));
            pProcess.Dispose();
        }


        /// <summary>
        /// Stops at the first IPv4 adapter whose description starts with an xcnnlist prefix, logs
        /// its addresses and gateways, and returns its IPv4 interface index. mycnn_sip is "#" plus
        /// each IPv4 address followed by "#": one address A gives "#A#", two give "#A#B#". With no
        /// match the title stays null, mycnn_sip stays "#" and the result is -1.
        /// </summary>
        public static int PrintInterfaceIndex(out string mycnn_title, out string mycnn_sip, StringBuilder sb)
        {
            mycnn_title = null;
            mycnn_sip = "#";

            sb.AppendLine("===begin=PrintInterfaceIndex");

            int idx = -1;
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            IPGlobalProperties ipProp = IPGlobalProperties.GetIPGlobalProperties();

            foreach (NetworkInterface niface in nics)
            {
                if (mycnn_title != null)
                    break;//already found

                sb.AppendLine("==============nic");
                sb.AppendLine(niface.Name);
                sb.AppendLine(niface.Description);
                if (niface.Supports(NetworkInterfaceComponent.IPv4) == true)
                {
                    // There is no break here, so if several prefixes matched, the last one in list
                    // order becomes the title.
                    foreach (String sicon in xcnnlist)
                    {
                        if (niface.Description.StartsWith(sicon, StringComparison.OrdinalIgnoreCase))
                        {
                            sb.AppendLine("===equal-with-xcnn!!, " + sicon);
                            mycnn_title = sicon;
                        }
                    }
                    if (mycnn_title != null)
                    {
                        sb.AppendLine("===find gateway");
                        sb.AppendLine("===niface.Name=" + niface.Name);
                        sb.AppendLine("===niface.Description=" + niface.Description);
                        //gather local Ips
                        foreach (UnicastIPAddressInformation uipi in niface.GetIPProperties().UnicastAddresses)
                        {
                            if (uipi.Address.AddressFamily != AddressFamily.InterNetwork)
                                continue;
                            //print
                            string sip = uipi.Address.ToString();
                            mycnn_sip += sip + "#";
                            sb.AppendLine("===niface.ip=" + sip);
                        }
                        IPInterfaceProperties adapterProperties = niface.GetIPProperties();
                        IPv4InterfaceProperties ipv4Prop = adapterProperties.GetIPv4Properties();
                        GatewayIPAddressInformationCollection gatewayAddresses = adapterProperties.GatewayAddresses;
                        bool hasGw = gatewayAddresses.Count > 0;
                        sb.AppendLine("==============begin gway");
                        sb.AppendLine("gatewayAddresses.count=" + gatewayAddresses.Count.ToString());
                        if (hasGw)
                        {
                            foreach (GatewayIPAddressInformation gip in gatewayAddresses)
                            {
                                string sip = gip.Address.ToString();
                                sb.AppendLine(sip);
                            }

                        }
                        sb.AppendLine("==============end gway");
                        // A matched adapter without IPv4 properties leaves idx at -1, which
                        // route_prepare answers with result 2.
                        if (ipv4Prop != null)
                        {
                            idx = ipv4Prop.Index;
                        }
                    }
                }
            }
            sb.AppendLine("===result= " + idx.ToString());
            sb.AppendLine("===end=PrintInterfaceIndex");
            return idx;
        }


        public static void OS_ipconfig(StringBuilder sb)
        {
            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.FileName = "ipconfig";
            pProcess.StartInfo.Arguments = "-all";
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.StandardOutputEncoding = System.Text.Encoding.ASCII;
            pProcess.Start();
            string output = pProcess.StandardOutput.ReadToEnd();
            pProcess.Dispose();
            sb.AppendLine(output);
        }

        /// <summary>
        /// Runs route PRINT, reads all of its output as ASCII, and both logs and returns it for
        /// parsing.
        /// </summary>
        public static string OS_route(StringBuilder sb)
        {
            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.FileName = "route";
            pProcess.StartInfo.Arguments = "PRINT";
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.StandardOutputEncoding = System.Text.Encoding.ASCII;
            pProcess.Start();
            string output = pProcess.StandardOutput.ReadToEnd();
            pProcess.Dispose();
            sb.AppendLine(output);
            return output;
        }


        /// <summary>
        /// Returns the Gateway column of the last row intr_cand accepts, or null. Only rows after
        /// the first line ending in "Metric" and before the next line ending in "===" are read;
        /// each is whitespace-collapsed, split by intr_conv_net, and logged and skipped if it fails
        /// to split.
        /// </summary>
        public static string GetGateway(StringBuilder sb, StateNet stsNet, string gw_meth1)
        {
            sb.AppendLine("accept_first-" + (false).ToString());
            sb.AppendLine("======");
            xosrout xrt_found = null;
            string soutput = OS_route(sb);
            // Removing "\n" and splitting on "\r" yields one entry per CRLF line.
            string[] lines = soutput.Replace("\n", "").Split('\r');
            int line_header = -1;
            int line_curr = -1;
            sb.AppendLine(string.Format("xline_count={0}", lines.Length));
            foreach (string sl in lines)
            {
                line_curr++;
                string line = sl.Trim();
                if (line_header < 0)
                {
                    if (line.EndsWith("Metric"))
                    {
                        sb.AppendLine(string.Format("xline_header={0}", line_curr));
                        line_header = line_curr;
                    }
                }
                else
                {
                    //multiwhite to singlewhite
                    while (line.Contains("  "))
                        line = line.Replace("  ", " ");

                    // Reading stops at this separator, so tables printed after the first one are
                    // never parsed.
                    if (line.EndsWith("==="))
                    {
                        sb.AppendLine(string.Format("xline_footer={0}", line_curr));
                        break;
                    }

                    xosrout xrt = intr_conv_net(line);
                    if (xrt.aaferrror != string.Empty)
                    {
                        sb.AppendLine("myxgw-conv-err=" + xrt.aaferrror);
                        sb.AppendLine(line);
                        sb.AppendLine("======");
                    }
                    else
                    {
                        bool candidated = intr_cand(xrt, gw_meth1);
                        if (candidated == true)
                        {
                            // Later candidates overwrite earlier ones, so the last qualifying row
                            // in table order wins.
                            xrt_found = xrt;
                            sb.AppendLine(string.Format("myxgw-cand={0}--imetr-{1}", xrt.Gateway, xrt.Metric));
                        }
                    }
                }
            }

            string gw_old = null;
            if (xrt_found != null && xrt_found.aaferrror == string.Empty)
            {
                gw_old = xrt_found.Gateway;
            }
            return gw_old;
        }


        /// <summary>
        /// Accepts a row only if its gateway is non-blank and its metric is exactly 1001; a row
        /// with gateway On-link and metric 1001 passes, one with metric 25 does not.
        /// </summary>
        public static bool intr_cand(xosrout xrt, string gw_meth1)
        {
            if (string.IsNullOrWhiteSpace(xrt.Gateway))
                return false;
            bool c0 = xrt.Interface == gw_meth1;
            bool c1 = false;
            bool c2 = false;

            c1 = xrt.Metric == 1001;
            return c1 || c2;
        }

        /// <summary>
        /// Splits on single spaces, so runs of spaces must already be collapsed, and needs exactly
        /// five fields: destination, mask, gateway, interface, metric. aaferrror starts as "n.a."
        /// and is cleared only when the metric parses; a wrong count sets "length= N", while a
        /// non-numeric metric sets Metric to -1 and keeps "n.a.".
        /// </summary>
        public static xosrout intr_conv_net(string sin)
        {
            xosrout ret = new xosrout();
            ret.aaferrror = "n.a.";
            ret.aasrc = sin;
            //search one space character, assign GW
            int metric;
            string[] scols = sin.Split(' ');
            if (scols.Length != 5)
            {
                ret.aaferrror = string.Format("length= {0}", scols.Length);
            }
            else
            {
                ret.NetxDest = scols[0];
                ret.NetxMask = scols[1];
                ret.Gateway = scols[2];
                ret.Interface = scols[3];
                if (int.TryParse(scols[4], out metric) == true)
                {
                    ret.Metric = metric;
                    ret.aaferrror = "";
                }
                else
                {
                    ret.Metric = -1;
                }
            }
            return ret;
        }


        //old method for xp
        public static string GetGatewayXp(StringBuilder sb, StateNet stsNet)
        {
            string gw_old = null;
            string soutput = OS_route(sb);
            sb.AppendLine(soutput);
            string[] lines = soutput.Replace("\n", "").Split('\r');
            foreach (string sl in lines)
            {
                string line = sl.Trim();
                //multiwhite to singlewhite
                while (line.Contains("  "))
                    line = line.Replace("  ", " ");

                if (line.Contains("172.17"))
                {
                    if (!line.Contains("172.17.0.0") && !line.Contains("127.0.0.1"))
                    {
                        string[] scols = line.Split(' ');
                        // Rows with fewer than five columns (the default-gateway line, persistent
                        // routes) carry no metric and are passed over.
                        if (scols.Length < 5)
                            continue;
                        gw_old = scols[2];
                        sb.AppendLine("cand-gw=" + gw_old);
                        // int.Parse throws if the fifth column is not numeric, and that exception
                        // is not caught here.
                        stsNet.iMetric = int.Parse(scols[4]);
                    }
                }
            }
            return gw_old;
        }


        //2020-05-11
        public static int route_prepare(StringBuilder sb, StateApp stsApp, StateNet stsNet)
        {
            // Returns 2 when no adapter matched, 3 when no gateway was found, RoType.Dg when the
            // gateway is On-link, and RoType.SsIn after rewriting routes; only that last path
            // touches the route table. Both searches run before any early return, so the log holds
            // both results.
            sb.AppendLine("==========xinit");
            sb.AppendLine("======");
            // Cleared up front so a failed run never leaves an earlier call's gateway in stsNet.
            stsNet.ifGateway = null;

            //=====myxfound
            string mycnn_title, mycnn_sip;
            stsNet.ifId = PrintInterfaceIndex(out mycnn_title, out mycnn_sip, sb);
            sb.AppendLine("==========================myxfound");
            sb.AppendLine("=====myxcnn");
            sb.AppendLine("mycnn_title=" + mycnn_title);
            sb.AppendLine("mycnn_sip=" + mycnn_sip);
            sb.AppendLine(stsNet.ifId.ToString());

            //===before-mywgw
            string gw_meth1 = null;
            sb.AppendLine("==========================before-gw_meth1");
            var sipParts = mycnn_sip.Split(new string[] { "#" }, StringSplitOptions.None);

            // "#A#" splits into "", "A", "", so gw_meth1 is set only for exactly one IPv4 address;
            // none or several leave it null.
            if (sipParts.Length == 3)
                gw_meth1 = sipParts[1];
            sb.AppendLine("==================ret");
            sb.AppendLine("len=" + sipParts.Length.ToString());
            sb.AppendLine(gw_meth1);
            sb.AppendLine("==========================after-gw_meth1");

            //===before-mywgw
            sb.AppendLine("=====");
            sb.AppendLine("==========================before-gw_old");
            string gw_old;
            if (stsNet.bOsXp)
            {
                gw_old = GetGatewayXp(sb, stsNet);
            }
            else
            {
                gw_old = GetGateway(sb, stsNet, gw_meth1);
            }
            sb.AppendLine("==================ret");
            sb.AppendLine(gw_old);
            sb.AppendLine("==========================after-gw_old");

            sb.AppendLine("=====");
            sb.AppendLine("=====now-what");
            sb.AppendLine("gw_meth1=" + gw_meth1);
            sb.AppendLine("gw_old=" + gw_old);
            sb.AppendLine("=====");

            if (stsNet.ifId < 0)
                return 2;
            stsNet.ifGateway = gw_old;
            if (string.IsNullOrWhiteSpace(stsNet.ifGateway))
                return 3;
            // For an On-link gateway the method returns before any route is deleted or added.
            if ("On-link".Equals(stsNet.ifGateway, StringComparison.OrdinalIgnoreCase))
                return RoType.Dg;

            sb.AppendLine("===begin routing");
            ANet_endp_bulk bulk = stsApp.endp_bulk;
            int cnt = bulk.list_endpoint.Count;
            sb.AppendLine("===cntxendp-" + cnt.ToString());
            // Endpoint routes are deleted whatever their isactive flag; the ACnst.dnaaa_ip_10_1
            // route is then deleted before re-adding so the persistent entry uses the gateway just
            // found.
            for (int i = 0; i < cnt; i++)
            {
                ANet_endp_one arap = bulk.list_endpoint[i];
                route_Delete(sb, arap.sip);
            }
            route_Delete(sb, ACnst.dnaaa_ip_10_1);
            route_Add(sb, stsNet, ACnst.dnaaa_ip_10_1, "mask " + ACnst.dnaaa_mask_ffff);
            sb.AppendLine("===end routing");
            return RoType.SsIn;
        }

        /// <summary>
        /// Builds a persistent route add through stnet.ifGateway: the XP form sets metric
        /// stnet.iMetric, the other binds to interface stnet.ifId, so gateway G and index 12 give
        /// "-p add D mask M G if 12". Exceptions from ExecuteSilent are not caught here.
        /// </summary>
        private static void route_Add(StringBuilder sb, StateNet stnet, string routeIp, string mask = "")
        {
            string cmd = "route ";

            //metric xp; if  works only of order differs and no if
            if (stnet.bOsXp)
            {
                cmd += string.Format(" -p add {0} {1}  {2} metric {3} ", routeIp, mask, stnet.ifGateway, stnet.iMetric);
            }
            else
            {
                cmd += string.Format(" -p add {0} {1} {2} if {3} ", routeIp, mask, stnet.ifGateway, stnet.ifId);
            }
            sb.AppendLine(cmd);
            ExecuteSilent(cmd);
        }

        /// <summary>
        /// Only text that parses as an IP address reaches the command, written in the parsed
        /// address's own form; other input is logged and skipped. Exceptions from running the
        /// command are logged, not thrown, so route_prepare's loop of deletes continues.
        /// </summary>
        private static void route_Delete(StringBuilder sb, string routeIp)
        {
            IPAddress parsedIp;
            if (!IPAddress.TryParse(routeIp, out parsedIp))
            {
                sb.AppendLine("exc= invalid ip " + routeIp);
                return;
            }
            string cmd = "route delete " + parsedIp.ToString();
            sb.AppendLine(cmd);
            try
            {
                ExecuteSilent(cmd);
            }
            catch (Exception exc)
            {
                sb.AppendLine("exc= " + exc.Message);
            }
        }

    }

    /// <summary>
    /// One parsed row of the route table; aaferrror is "" when the row parsed.
    /// </summary>
    public class xosrout
    {
        public string aaferrror;
        public string aasrc;
        public string NetxDest;
        public string NetxMask;
        public string Gateway;
        public string Interface;
        /// <summary>
        /// Set to -1 for a non-numeric metric; left at 0 when the field count was wrong.
        /// </summary>
        public int Metric;
    }
}
