using System;
using System.Collections.Generic;
using System.Text;

namespace DradaTo.GalraRel
{
    /// <summary>
    /// In-memory log of time-stamped entries, kept in order until the program ends. Every member
    /// locks on the logger itself, the same lock that XApp.log_dump takes around export_str.
    /// </summary>
    class ALogger
    {
        private List<string> mlines = new List<string>();
        private string muniq = string.Empty;

        public void uniq_pset(string s)
        {
            lock (this)
            {
                muniq = s;
            }
        }

        public string uniq_pget()
        {
            lock (this)
            {
                return muniq;
            }
        }

        public void logadd_event(string key, string text)
        {
            logadd("event", key, text);
        }

        public void logadd_info(string key, string text)
        {
            logadd("info", key, text);
        }

        private void logadd(string kind, string key, string text)
        {
            DateTime dt = DateTime.Now;
            // e.g. "2020-05-14 090307 event frm: load"
            string sl = APub.date_string_en(dt, "-") + " " + APub.date_string_time(dt) + " " + kind + " " + key + ": " + text;
            lock (this)
            {
                mlines.Add(sl);
            }
        }

        /// <summary>
        /// Every entry so far, one a line, oldest first.
        /// </summary>
        public string export_str()
        {
            StringBuilder sb = new StringBuilder();
            lock (this)
            {
                foreach (string sl in mlines)
                {
                    sb.AppendLine(sl);
                }
            }
            return sb.ToString();
        }
    }
}
