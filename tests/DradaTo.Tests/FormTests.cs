/*
 * Drives the main window end to end: the constructor enters a fresh run folder, seeds a hosts file
 * and a route table, readies XApp, builds FrmFirst, runs its pre-form step, refreshes routes and
 * shows the window. Each test then checks placement, tray setup and hosts rewriting, or presses
 * buttons, links and tray items through reflection and reads back the opener lines recorded in
 * opened.txt. xUnit builds a new instance per test, so each starts from this state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DradaTo.GalraRel;
using DradaTo.XWin32;
using Xunit;

namespace DradaTo.Tests {
	/// <summary>
	/// The main window as Program.Main starts it, on Xvfb, in a run folder with a hosts file and a
	/// route table for the stand-ins.
	/// </summary>
	public class FormTests : IDisposable {

		private readonly StateApp msts_App = new StateApp();
		private readonly StateNet msts_Net = new StateNet();
		private readonly FrmFirst mform;

		public FormTests() {
			TestRun.Enter();
			File.WriteAllText("drivers\\etc\\hosts", "# sample\n10.9.9.9 ssar.ir\n192.168.1.20 printer.office\n");
			File.WriteAllText("route-table.txt", "10.1.0.0 255.255.0.0 192.0.2.1 7 1\n");
			XApp.ready_app(msts_App, msts_Net);
			mform = new FrmFirst();
			mform.extr_before_form(msts_App, msts_Net);
			ANet.route_fresh(new StringBuilder());
			mform.Show();
			// Pumps pending messages so the window's startup work has run before any test reads
			// it.
			Application.DoEvents();
		}

		public void Dispose() {
			mform.Dispose();
		}

		private Point top_right() {
			Rectangle wa = Screen.PrimaryScreen.WorkingArea;
			return new Point(wa.Right - mform.Width, wa.Top);
		}

		private void click(string item) {
			TestRun.Field<ToolStripItem>(mform, item).PerformClick();
			Application.DoEvents();
		}

		[Fact]
		public void StartShowsTheWindowAndTrayRewritesHostsAndOpensThePhonebook() {
			// Placed before the dialog border narrows the window by a few pixels.
			Rectangle wa = Screen.PrimaryScreen.WorkingArea;
			Assert.Equal(wa.Top, mform.Top);
			Assert.InRange(wa.Right - mform.Right, 0, 8);
			Assert.True(mform.TopMost);
			Assert.StartsWith("نرم افزار ارتباطی ثبت رایانه", mform.Text);
			Assert.True(TestRun.Field<NotifyIcon>(mform, "mf_notico").Visible);
			Assert.Equal(7, TestRun.Field<ContextMenuStrip>(mform, "cmsNotify").Items.Count);

			string[] hosts = File.ReadAllLines("drivers\\etc\\hosts");
			// Only the first three lines are pinned; nine is the two foreign lines plus one line
			// for each of the seven active endpoints.
			Assert.Equal(new string[] { "# sample", "192.168.1.20 printer.office", "10.1.86.2      ssar.ir" }, hosts.Take(3));
			Assert.Equal(9, hosts.Length);
			Assert.Contains("[SABT1]", File.ReadAllText(msts_App.vpnFilePath));
			Assert.Equal(new string[] { "xdg-open " + msts_App.vpnFilePath + " entries: SABT1 " }, TestRun.Opened(1));
			Assert.Equal(string.Empty, File.ReadAllText("route-table.txt"));
		}

		[Fact]
		public void ServiceButtonWithoutTheVpnOpensThePageAndThePhonebookAgain() {
			// Waits for the startup phonebook line first, so the three lines read below are that
			// one plus what this click opened.
			TestRun.Opened(1);
			TestRun.Field<Button>(mform, "btnURLvpn1").PerformClick();

			Assert.Equal(2, msts_App.last_run);
			Assert.True(mform.Visible);
			string[] opened = TestRun.Opened(3);
			Assert.Contains("iexplore.exe https://ssar.ir/", opened);
			// One phonebook line comes from startup and one from this click.
			Assert.Equal(2, opened.Count(l => l.EndsWith("entries: SABT1 ")));
		}

		[Fact]
		public void LinksAndTrayContactOpenTheirAddresses() {
			TestRun.Opened(1);
			TestRun.Call(mform, "linkURLcontact_LinkClicked", null, null);
			TestRun.Call(mform, "linkURLshop_LinkClicked", null, null);
			TestRun.Call(mform, "linkURLhelp_LinkClicked", null, null);
			click("tsmContact");

			// Skip(1) drops the startup phonebook line, and the rest is sorted because the openers
			// run beside the program and may finish in any order; the contact page shows twice,
			// from the link and from the tray item.
			Assert.Equal(new string[] {
				"xdg-open https://dradato.example/contact", "xdg-open https://dradato.example/contact",
				"xdg-open https://dradato.example/sabtconnect", "xdg-open https://dradato.example/shop" },
				TestRun.Opened(5).Skip(1).OrderBy(l => l, StringComparer.Ordinal));
		}

		[Fact]
		public void CloseHidesToTheTrayShowBringsItBackAndExitEnds() {
			mform.Close();
			Application.DoEvents();
			Assert.False(mform.Visible);
			Assert.False(mform.IsDisposed);

			click("tsmShow");
			Assert.True(mform.Visible);

			// A shutdown close must go through, unlike the user close above, which only hides the
			// window.
			FormClosingEventArgs shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
			TestRun.Call(mform, "evt_Frm_FormClosing", mform, shutdown);
			Assert.False(shutdown.Cancel);

			click("tsmExit");
			Assert.True(mform.IsDisposed);
		}

		[Fact]
		public void ShowMeMessageBringsTheWindowBackAtTopRight() {
			mform.Close();
			// Moved away so the check below shows that the message handler, not startup, put the
			// window back.
			mform.Location = new Point(0, 0);
			Message msg = Message.Create(mform.Handle, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
			TestRun.Call(mform, "WndProc", msg);

			Assert.True(mform.Visible);
			Assert.Equal(top_right(), mform.Location);
		}
	}
}
