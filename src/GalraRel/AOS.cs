/*
 * Rewrites the hosts file so that entries for the endpoints in an ANet_endp_bulk are dropped and,
 * on request, the active ones are written back. HostFileUpdate reads every line into an xline,
 * classifies it as empty, comment, name entry or unparsable, marks name entries whose name belongs
 * to an endpoint, then rewrites the file with the unmarked lines in their old order followed by
 * the fresh entries. HostFileUpdate_old only appends active entries not already present. Both
 * return "" on success or "exc= " plus the exception message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace DradaTo.GalraRel
{
    class AOS
    {
        public const string progf_iexpl_full = @"Internet Explorer\iexplore.exe";
        public const string progf_iexpl_app = @"iexplore.exe";

        /// <summary>
        /// Adds a trailing backslash when missing, so "C:\x" becomes "C:\x\" and an already-ended
        /// path is unchanged; HostFileUpdate joins "hosts" to its path with no separator.
        /// </summary>
        public static string fifo_dirend(string sdir)
        {
            if (!sdir.EndsWith("\\"))
                sdir = sdir + "\\";
            return sdir;
        }

        /// <summary>
        /// An empty separator array splits on whitespace, and exactly two tokens are required, so a
        /// line with an alias or inline comment after the name returns "len!=2". Such lines are
        /// marked errored, never matched, and written back unchanged.
        /// </summary>
        public static string fill_xline(xline ri)
        {
            string serr = string.Empty;
            string sl = ri.sraw;
            string[] cols = sl.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            if (cols.Length != 2)
            {
                serr = "len!=2";
            }
            else
            {
                ri.line_ip = cols[0];
                ri.line_addr = cols[1];
            }
            return serr;
        }


        //2020-05-14
        public static string HostFileUpdate(StringBuilder sblog, bool addroute, string hostsPath, ANet_endp_bulk bulk)
        {
            ////=====myArapHostFile
            string serr = string.Empty;
            // With addroute false the call only removes lines for endpoint names; with true it
            // also appends sip plus six spaces plus saddr for each active endpoint. Inactive
            // endpoints are never written.
            sblog.AppendLine("===***hst-addroute=" + addroute.ToString());
            string filePathArapHosts = hostsPath + "hosts";
            string strtab = @"      ";
            List<string> lines = new List<string>();
            int cnt = bulk.list_endpoint.Count;
            sblog.AppendLine("===cntxendp-" + cnt.ToString());
            for (int i = 0; i < cnt; i++)
            {
                ANet_endp_one arap = bulk.list_endpoint[i];
                if (arap.isactive)
                {
                    lines.Add(arap.sip + strtab + arap.saddr);
                }
            }

            sblog.AppendLine("lstfresh= " + lines.Count.ToString());
            sblog.AppendLine("======");
            try
            {
                List<xline> xorigl = new List<xline>();
                // Any read or write failure, including a missing file, is caught below and
                // returned as the error text.
                string[] lorig = File.ReadAllLines(filePathArapHosts, Encoding.UTF8);
                for (int i0 = 0; i0 < lorig.Length; i0++)
                {
                    string sl = lorig[i0];
                    xline xi = new xline();
                    xi.xidx = i0;
                    xi.xhit = 0;
                    xi.sraw = sl;
                    xi.serror = string.Empty;
                    //status
                    if (string.IsNullOrWhiteSpace(sl))
                    {
                        xi.xstatus = 0;//empty
                    }
                    else if (sl.StartsWith("#"))
                    {
                        xi.xstatus = 2; //comment
                    }
                    else
                    {
                        string sfillerr = fill_xline(xi);
                        if (sfillerr != string.Empty)
                        {
                            xi.xstatus = 3;//errored
                            xi.serror = sfillerr;
                        }
                        else
                        {
                            xi.xstatus = 1; //okay
                        }
                    }
                    // Every line is kept, whatever its status, so the rewrite can reproduce the
                    // ones it does not remove.
                    xorigl.Add(xi);//xinlcude-commented-and-errored
                }

                //hit
                for (int i = 0; i < xorigl.Count; i++)
                {
                    xline xi = xorigl[i];
                    if (xi.xstatus == 1) //xokay
                    {
                        ANet_endp_one ai = null;
                        for (int j = 0; j < cnt; j++)
                        {
                            ANet_endp_one ai0 = bulk.list_endpoint[j];
                            // Names are compared ordinally and case-sensitively; the first
                            // endpoint with the name decides the mark, 1 for active and 2 for
                            // inactive, and every line with that name gets marked.
                            if (ai0.saddr == xi.line_addr)
                            {
                                ai = ai0;
                                break;
                            }
                        }
                        if (ai != null)
                        {
                            if (ai.isactive)
                            {
                                xi.xhit = 1;
                            }
                            else
                            {
                                xi.xhit = 2;
                            }
                        }
                    }
                }

                //log
                sblog.AppendLine("============");
                sblog.AppendLine("xorig_total= " + xorigl.Count.ToString());
                sblog.AppendLine("======");
                sblog.AppendLine("xstatus-0= " + xorigl.Count(x => x.xstatus == 0).ToString());
                sblog.AppendLine("xstatus-1= " + xorigl.Count(x => x.xstatus == 1).ToString());
                sblog.AppendLine("xstatus-2= " + xorigl.Count(x => x.xstatus == 2).ToString());
                sblog.AppendLine("xstatus-3= " + xorigl.Count(x => x.xstatus == 3).ToString());
                sblog.AppendLine("============");
                sblog.AppendLine("bulk-total=" + bulk.list_endpoint.Count.ToString());
                sblog.AppendLine("bulk-active-0=" + bulk.list_endpoint.Count(x => x.isactive == false).ToString());
                sblog.AppendLine("bulk-active-1=" + bulk.list_endpoint.Count(x => x.isactive == true).ToString());
                sblog.AppendLine("======");
                sblog.AppendLine("xhit-0= " + xorigl.Count(x => x.xhit == 0).ToString());
                sblog.AppendLine("xhit-1= " + xorigl.Count(x => x.xhit == 1).ToString());
                sblog.AppendLine("xhit-2= " + xorigl.Count(x => x.xhit == 2).ToString());
                sblog.AppendLine("============");
                sblog.AppendLine("begin-rewrite");
                var fi = new FileInfo(filePathArapHosts);
                // Clears read-only so CreateText can open the file; the other attributes are kept.
                fi.Attributes &= ~FileAttributes.ReadOnly;
                // CreateText truncates the file, so every line must come from xorigl or the fresh
                // list; only unmarked lines, including empties, comments and unparsable ones,
                // survive.
                using (StreamWriter wtr = File.CreateText(filePathArapHosts))
                {
                    for (int i = 0; i < xorigl.Count; i++)
                    {
                        xline xi = xorigl[i];
                        if (xi.xhit == 0) //fresh the blackout ip
                        {
                            wtr.WriteLine(xi.sraw);
                        }
                    }
                    if (addroute)
                    {
                        for (int i = 0; i < lines.Count; i++)
                        {
                            wtr.WriteLine(lines[i]);
                        }
                    }
                }
                sblog.AppendLine("end-rewrite");
            }
            catch (Exception ef)
            {
                serr = "exc= " + ef.Message;
            }
            sblog.AppendLine("return= " + serr);
            return serr;
        }


        /// <summary>
        /// Appends each active endpoint line unless some existing line contains it as a substring,
        /// and returns without writing when none is new. Existing lines for inactive endpoints or
        /// with a changed address stay in place.
        /// </summary>
        private static string HostFileUpdate_old(StringBuilder sb, string hostsPath, ANet_endp_bulk bulk)
        {
            ////=====myArapHostFile
            string serr = string.Empty;
            sb.AppendLine("===***hst");
            string filePathArapHosts = hostsPath + "hosts";
            // A single space here against six in HostFileUpdate means lines written by one are not
            // found by this substring check, and get appended again.
            string strtab = @" ";
            List<string> lines = new List<string>();
            int cnt = bulk.list_endpoint.Count;
            sb.AppendLine("===cntxendp-" + cnt.ToString());
            for (int i = 0; i < cnt; i++)
            {
                ANet_endp_one arap = bulk.list_endpoint[i];
                if (arap.isactive)
                {
                    lines.Add(arap.sip + strtab + arap.saddr);
                }
            }

            try
            {
                List<string> lstfresh_extra = new List<string>();
                List<string> lstfresh_orig = new List<string>();
                lstfresh_orig.AddRange(File.ReadAllLines(filePathArapHosts, Encoding.UTF8));
                foreach (string ls in lines)
                {
                    bool ihit = false;
                    foreach (string ls0 in lstfresh_orig)
                    {
                        ihit = ls0.Contains(ls);
                        if (ihit == true)
                            break;
                    }
                    if (ihit == false)
                    {
                        lstfresh_extra.Add(ls);
                    }
                }
                sb.AppendLine("extra-cnt= " + lstfresh_extra.Count);
                if (lstfresh_extra.Count < 1)
                {
                    sb.AppendLine("extra-zero, no change");
                    return serr;
                }
                sb.AppendLine("begin-extra");
                var fi = new FileInfo(filePathArapHosts);
                fi.Attributes &= ~FileAttributes.ReadOnly;
                using (StreamWriter wtr = File.AppendText(filePathArapHosts))
                {
                    foreach (string sn in lstfresh_extra)
                    {
                        sb.AppendLine(sn);
                        wtr.WriteLine(sn);
                    }
                }
                sb.AppendLine("end-extra");
            }
            catch (Exception ef)
            {
                serr = "exc= " + ef.Message;
            }
            sb.AppendLine("return= " + serr);
            return serr;
        }

    }

    //2020-05-13
    public class xline
    {
        public int xidx; //ord
        /// <summary>
        /// Set by HostFileUpdate: 0 empty, 1 two-column entry, 2 comment, 3 unparsable.
        /// </summary>
        public int xstatus; //flag enum
        /// <summary>
        /// Set by HostFileUpdate: 1 for an active endpoint's name, 2 for an inactive one's, 0
        /// otherwise; only 0 lines are written back.
        /// </summary>
        public int xhit; //flag enum 0-nohit, 1-okay, 2-hit
        public string sraw;
        /// <summary>
        /// Message from fill_xline, empty unless xstatus is 3.
        /// </summary>
        public string serror;
        /// <summary>
        /// Second column, the host name matched against endpoint saddr.
        /// </summary>
        public string line_addr;
        public string line_ip;
    }
}
