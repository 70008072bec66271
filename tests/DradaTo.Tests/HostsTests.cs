/*
 * Runs AOS.HostFileUpdate on a hosts file in a fresh run folder: one case checks which lines are
 * kept, dropped and appended, the other that a missing file gives an error and creates nothing.
 */
using System.IO;
using System.Text;

using DradaTo.GalraRel;
using Xunit;

namespace DradaTo.Tests {
	public class HostsTests {

		[Fact]
		public void HostFileUpdateKeepsForeignLinesAndReplacesEndpointLines() {
			TestRun.Enter();
			ANet_endp_bulk bulk = ANetAddr.create_list_endp();
			bulk.list_endpoint[6].isactive = false; // das1.nocrservices.org
			File.WriteAllLines("hosts", new string[] {
				"# comment", "", "1.2.3.4 printer.office", "1.2.3.4 two names here",
				"9.9.9.9 ssar.ir", "9.9.9.9 SSAR.IR", "9.9.9.9 das1.nocrservices.org" });

			string serr = AOS.HostFileUpdate(new StringBuilder(), true, "", bulk);

			Assert.Equal(string.Empty, serr);
			// The lowercase line for an active endpoint is replaced but the uppercase one stays,
			// so matching is case-sensitive; the inactive endpoint's old line goes with no
			// replacement.
			Assert.Equal(new string[] {
				"# comment", "", "1.2.3.4 printer.office", "1.2.3.4 two names here", "9.9.9.9 SSAR.IR",
				"10.1.86.2      ssar.ir", "10.1.86.2      downloads.ssar.ir", "10.1.16.13      nid.ssar.ir",
				"10.1.41.10      cpms.ir", "10.1.86.5      ra.ssaa.ir", "10.1.86.151      sset.ir" },
				File.ReadAllLines("hosts"));
		}

		[Fact]
		public void HostFileUpdateReportsAMissingFile() {
			TestRun.Enter();
			string serr = AOS.HostFileUpdate(new StringBuilder(), true, "", ANetAddr.create_list_endp());
			Assert.StartsWith("exc= ", serr);
			Assert.False(File.Exists("hosts"));
		}
	}
}
