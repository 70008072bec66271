/*
 * Formats a DateTime's parts as zero-padded digit strings, years to four digits and the other
 * parts to two.
 */
using System;

namespace DradaTo.GalraRel
{
    class APub
    {
        //baraye asmi ke 1395/4/17
        public static string date_strfull_en(DateTime dt, string prefix, string postfix)
        {
            // Produces yyyyMMdd_HHmmss between prefix and postfix; hour 5, minute 6, second 7 end
            // it with "_050607".
            string sret = string.Format("{0:d4}{1:d2}{2:d2}_{3:d2}{4:d2}{5:d2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
            sret = prefix + sret + postfix;
            return sret;
        }

        public static string date_string_time(DateTime dt)
        {
            string sret = string.Format("{0:d2}{1:d2}{2:d2}", dt.Hour, dt.Minute, dt.Second);
            return sret;
        }

        //1398/09/15
        public static string date_string_en(DateTime dt, string s_sep)
        {
            string sret = string.Format("{0:d4}{3}{1:d2}{3}{2:d2}", dt.Year, dt.Month, dt.Day, s_sep);
            return sret;
        }
    }
}
