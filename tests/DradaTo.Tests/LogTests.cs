/*
 * Checks that XApp.log_dump writes the logger's entries to a file named after the uniq value, but
 * only when zzz.txt is in the run folder.
 */
using System.IO;
using System.Reflection;

using Xunit;

namespace DradaTo.Tests {
	public class LogTests {

		// XApp builds its logging state once; dropping it lets the next read see zzz.txt anew.
		private static void forget_ready() {
			typeof(XApp).GetField("_ready_ref", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		[Fact]
		public void LogDumpWritesEveryEventOnlyWithTheMarkerFile() {
			TestRun.Enter();
			File.WriteAllText("zzz.txt", "");
			forget_ready();
			XApp.log_getref().uniq_pset("77");
			XApp.log_getref().logadd_event("pre0", "before-form");
			XApp.log_getref().logadd_info("host", "lines");
			XApp.log_dump();
			string text = File.ReadAllText("zlog--77.txt");
			Assert.Contains("pre0: before-form", text);
			// Entries come out oldest first.
			Assert.True(text.IndexOf("pre0") < text.IndexOf("host: lines"));

			string dir = TestRun.Enter();
			forget_ready();
			XApp.log_getref().uniq_pset("78");
			XApp.log_getref().logadd_event("pre0", "before-form");
			XApp.log_dump();
			// Without the marker file the dump leaves the new run folder empty.
			Assert.Empty(Directory.GetFiles(dir));
		}
	}
}
