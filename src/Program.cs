/*
 * Runs the application as a single instance, using a named mutex to tell a first launch from a
 * later one. A first launch fills StateApp and StateNet through XApp.ready_app, hands them to
 * FrmFirst and runs the message loop. A later launch looks for another process with the same name
 * and broadcasts WM_SHOWME instead of opening a window. Both paths log to the shared XApp logger,
 * and XApp.log_dump writes nothing unless dolog is set.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DradaTo.XWin32;
using DradaTo.GalraRel;


namespace DradaTo {
	static class Program {


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			bool oneInstance = true;

			ALogger logRef = XApp.log_getref();
			Process currentProcess = Process.GetCurrentProcess();
			// The process id goes to uniq_pset before any event is logged; log_dump appends
			// uniq_pget() to its file name.
			logRef.uniq_pset(currentProcess.Id.ToString());
			logRef.logadd_event("pre0", "before-form");

			// The out value replaces the initial true. It is true only when this call created the
			// named mutex, so a launch made while the first instance holds it sees false.
			using (Mutex RunOnce = new Mutex(true, "DradaToMTX", out oneInstance)) {
				if (oneInstance) {
					var stcCtxRef = XApp.Instance_ready;

					StateApp stsApp = new StateApp();
					StateNet stsNet = new StateNet();

					XApp.ready_app(stsApp, stsNet);
					var len = stsApp.endp_bulk.list_endpoint.Count;

					logRef.logadd_event("pre1", "before-form--cntx-" + len.ToString());

					if (stcCtxRef.dolog == true) {
						XApp.log_some(stsApp);
					}
					XApp.log_dump();


					// Both calls come before FrmFirst is created, because
					// SetCompatibleTextRenderingDefault throws once a window exists.
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					FrmFirst fifoMainForm = new FrmFirst();
					fifoMainForm.extr_before_form(stsApp, stsNet);

					ANet.route_fresh(new StringBuilder());

					// Blocks until the main form closes, and only then is the mutex disposed and
					// the final log written.
					Application.Run(fifoMainForm);
				}
				else { // not first 'run'
					int flagFound = 1;
					logRef.logadd_event("pre3", "find-before");
					XApp.log_dump();

					// The loop stops at the first other process with the same name, and the
					// message reaches every top-level window through HWND_BROADCAST, not that
					// process alone.
					foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName)) {
						if (process.Id != currentProcess.Id) { // ignore this
							logRef.logadd_event("pre4", "found-" + process.Id.ToString());

							flagFound = flagFound + 1;
							try {
								NativeMethods.PostMessage(
									(IntPtr)NativeMethods.HWND_BROADCAST,
									NativeMethods.WM_SHOWME,
									IntPtr.Zero, IntPtr.Zero);
								break;
							}
							catch (Exception exc) {
								flagFound = 0; //error
								String strErr = "sexc-" + exc.Message;
								logRef.logadd_event("pre6", strErr);
								break;
							}
						} // pid flag for dont fetch this
					}// skip this
					            
					// flagFound is 1 when no other process was found, 0 when posting threw, and 2
					// after a successful post.
					if(flagFound <= 1) {
						MessageBox.Show("برنامه قبلی یافت نشد",
						 "برنامه در حال اجرا میباشد", MessageBoxButtons.OK,
						 MessageBoxIcon.Information);
					}
					else {
						MessageBox.Show(
							"برنامه دوباره فعال گردید",
							"برنامه در حال اجرا میباشد",
							MessageBoxButtons.OK,
							MessageBoxIcon.Information);
					}

					logRef.logadd_event("pre8", "find-after");
				} // not first run

			} // mutex for RunOnce

			logRef.logadd_event("pre9", "final");
			XApp.log_dump();

		} // Main

	}
}
