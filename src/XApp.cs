/*
 * Builds the process-wide STCA lazily, fills StateApp and StateNet with system, hosts, temp and
 * program-files paths, and dumps the log to a file. Logging is on only when zzz.txt exists.
 * log_getref and log_dump both go through Instance_ready, so every caller shares the one logger
 * created there.
 */
using System;
using System.Text;

using System.IO;

using DradaTo.GalraRel;

namespace DradaTo {
	class XApp {

		private const string fifo_pin = "zzz.txt";
		private const string fifo_log_prefix = "zlog--";

		private const string fifo_zcmd_ping_out = "zzy-ping-log.txt";
		private const string fifo_zcmd_ping_run = "zzy-ping-run.change";
		private const string fifo_zcmd_ping_txt = "zzy-ping-help.txt";



		private static STCA _ready_ref = null;
		private static readonly object _ready_lock = new Object();

		/// <summary>
		/// The STCA is created on first access under _ready_lock, so concurrent first callers still
		/// get one instance; later calls return the cached reference.
		/// </summary>
		public static STCA Instance_ready {
			get {
				lock (_ready_lock) {
					if (_ready_ref == null) {
						Console.WriteLine("===Ready===before***");
						_ready_ref = intr_ready_stca();
						Console.WriteLine("===Ready===after***");
					}
				}
				return _ready_ref;
			}
		}

		private static STCA intr_ready_stca() {
			STCA res = new STCA();
			bool dolg_tmp = false;

			// The path is relative, so the check looks in the current working directory, which
			// need not be the executable's folder.
			if (File.Exists(fifo_pin) == true) {
				dolg_tmp = true;
			}
			res.dolog = dolg_tmp;

			res.logger = new ALogger();
			return res;
		}

		public static string ready_app(StateApp stsApp, StateNet stsNet) {
			stsApp.endp_bulk =
			 ANetAddr.create_list_endp();
			stsApp.last_run = 0;


			// ProgramW6432 is not defined on 32-bit Windows, where ProgramFiles is the one folder.
			string strpFix = System.Environment.GetEnvironmentVariable("ProgramW6432") ?? System.Environment.ExpandEnvironmentVariables(@"%ProgramFiles%"); // browser look
			string strpFix86 = System.Environment.ExpandEnvironmentVariables(@"%ProgramFiles(x86)%");// browser look
			stsNet.bOsXp = ANet.IsXp();
			stsApp.progfPath = strpFix;


			stsApp.systemPath =
				System.Environment.SystemDirectory; // windows look
			stsApp.vpnFilePath =
				Path.Combine(
					Path.GetTempPath(),
				  "DradaTo.pbk");
			// Combined from the raw SystemDirectory before fifo_dirend adjusts systemPath, so
			// C:\Windows\System32 gives C:\Windows\System32\drivers\etc.
			stsApp.hostsPath =
				Path.Combine(stsApp.systemPath, "drivers\\etc");

			// Only the three folder paths pass through fifo_dirend, and vpnFilePath names a file
			// and is left as built. The sfp_iexp concatenation below relies on progfPath having
			// been through it first.
			stsApp.systemPath = AOS.fifo_dirend(stsApp.systemPath);
			stsApp.hostsPath = AOS.fifo_dirend(stsApp.hostsPath);
			stsApp.progfPath = AOS.fifo_dirend(stsApp.progfPath);
			// Built from the 64-bit program files folder (the only one on 32-bit Windows), not the
			// x86 one.
			stsApp.sfp_iexp = stsApp.progfPath + AOS.progf_iexpl_full;

			// Always returns an empty string, and Main ignores the result.
			return string.Empty;
		}

		public static ALogger log_getref() {
			STCA srct = Instance_ready;
			return srct.logger;
		}

		public static void log_some(StateApp stsApp) {
			bool flgDologTmp = false;
			if (flgDologTmp == false) {
				return;
			}

			try {
				if (File.Exists(fifo_zcmd_ping_run)) {
					File.Delete(fifo_zcmd_ping_run);
				}
				if (File.Exists(fifo_zcmd_ping_out)) {
					File.Delete(fifo_zcmd_ping_out);
				}
				if (File.Exists(fifo_zcmd_ping_txt)) {
					File.Delete(fifo_zcmd_ping_txt);
				}

				StringBuilder sc1 = new StringBuilder();
				ANet_xcmdhelper.xcmd_ping(sc1,
				 fifo_zcmd_ping_out, "ping", stsApp.endp_bulk);
				File.WriteAllText(fifo_zcmd_ping_run, sc1.ToString());


				sc1 = new StringBuilder();
				ANet_xcmdhelper.xcmd_help(sc1,
				 stsApp.hostsPath, stsApp.endp_bulk);
				File.WriteAllText(fifo_zcmd_ping_txt, sc1.ToString());

			}
			catch {

			}

		}

		public static void log_dump() {
			STCA stcRef = Instance_ready;
			ALogger aLogRef = stcRef.logger;

			string strFileEnd = string.Empty;
			string strFile = fifo_log_prefix;

			// The logger itself is the lock, so the export and the file name are read together,
			// while the file write happens outside it.
			lock (aLogRef) {
				if (stcRef.dolog == true) {

					strFileEnd = aLogRef.export_str();
					strFile = strFile + aLogRef.uniq_pget() + ".txt";
				}
			}

			if (stcRef.dolog == false) {
				return;
			}

			// Overwrites the whole file on each call, so the last dump holds whatever export_str
			// returned at that point.
			File.WriteAllText(strFile, strFileEnd);
		}


	}
}
