/*
 * Runs the ANet route helpers on a route-table.txt in a fresh run folder: route_prepare without
 * the VPN adapter, GetGateway's row choice and log lines, GetGatewayXp's skipping of rows without
 * a metric, and ready_app's browser path when ProgramW6432 is unset.
 */
using System;
using System.IO;
using System.Text;

using DradaTo.GalraRel;
using Xunit;

namespace DradaTo.Tests {
	public class RouteTests {

		[Fact]
		public void RoutePrepareWithoutTheVpnAdapterGivesTwo() {
			TestRun.Enter();
			File.WriteAllText("route-table.txt", "0.0.0.0 0.0.0.0 192.0.2.1 192.0.2.10 1001\n");
			StateApp stsApp = new StateApp();
			StateNet stsNet = new StateNet();
			XApp.ready_app(stsApp, stsNet);

			Assert.Equal(2, ANet.route_prepare(new StringBuilder(), stsApp, stsNet));
			Assert.Null(stsNet.ifGateway);
			// route_prepare leaves the table as written.
			Assert.Equal("0.0.0.0 0.0.0.0 192.0.2.1 192.0.2.10 1001\n", File.ReadAllText("route-table.txt"));
		}

		[Fact]
		public void GetGatewayTakesTheLastFiveColumnRowWithMetric1001() {
			TestRun.Enter();
			// Traced: the first row qualifies, the second has six columns and logs length 6, the
			// third's metric fails to parse and logs n.a., the fourth qualifies and replaces the
			// first, and the fifth is passed over on metric 331.
			File.WriteAllText("route-table.txt",
				"0.0.0.0 0.0.0.0 192.0.2.1 192.0.2.10 1001\n" +
				"192.0.2.0 255.255.255.0 192.0.2.2 192.0.2.10 1001 extra\n" +
				"198.51.100.0 255.255.255.0 192.0.2.3 192.0.2.10 x1001\n" +
				"203.0.113.0 255.255.255.0 192.0.2.4 192.0.2.10 1001\n" +
				"127.0.0.0 255.0.0.0 127.0.0.1 127.0.0.1 331\n");
			StringBuilder sb = new StringBuilder();

			Assert.Equal("192.0.2.4", ANet.GetGateway(sb, new StateNet(), null));
			string log = sb.ToString();
			Assert.Contains("xline_header=4", log);
			Assert.Contains("xline_footer=10", log);
			Assert.Contains("myxgw-conv-err=length= 6", log);
			Assert.Contains("myxgw-conv-err=n.a.", log);
			Assert.DoesNotContain("myxgw-cand=127.0.0.1", log);

			File.WriteAllText("route-table.txt", "0.0.0.0 0.0.0.0 192.0.2.1 192.0.2.10 25\n");
			// With no row at metric 1001 there is no gateway.
			Assert.Null(ANet.GetGateway(new StringBuilder(), new StateNet(), null));
		}

		[Fact]
		public void GetGatewayXpPassesOverRowsWithoutAMetric() {
			TestRun.Enter();
			File.WriteAllText("route-table.txt",
				"0.0.0.0 0.0.0.0 172.17.1.1 172.17.1.10 30\n" +
				"10.1.0.0 255.255.0.0 172.17.9.9 1\n" +
				"Default Gateway: 172.17.9.9\n");
			StateNet stsNet = new StateNet();

			// The second row has four columns and the third is text, so the first row gives the
			// gateway and metric 30.
			Assert.Equal("172.17.1.1", ANet.GetGatewayXp(new StringBuilder(), stsNet));
			Assert.Equal(30, stsNet.iMetric);
		}

		[Fact]
		public void ReadyAppTakesProgramFilesWhereProgramW6432IsMissing() {
			string w6432 = Environment.GetEnvironmentVariable("ProgramW6432");
			string progf = Environment.GetEnvironmentVariable("ProgramFiles");
			Environment.SetEnvironmentVariable("ProgramW6432", null);
			Environment.SetEnvironmentVariable("ProgramFiles", "C:\\Program Files");
			try {
				StateApp stsApp = new StateApp();
				XApp.ready_app(stsApp, new StateNet());
				Assert.Equal("C:\\Program Files\\Internet Explorer\\iexplore.exe", stsApp.sfp_iexp);
			}
			finally {
				Environment.SetEnvironmentVariable("ProgramW6432", w6432);
				Environment.SetEnvironmentVariable("ProgramFiles", progf);
			}
		}
	}
}
