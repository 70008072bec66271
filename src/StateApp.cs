/*
 * XApp.ready_app fills StateApp's paths and endpoint list and sets StateNet.bOsXp; ifGateway
 * starts empty rather than null.
 */
using DradaTo.GalraRel;

namespace DradaTo {
	public class StateApp {	

		public ANet_endp_bulk endp_bulk;
		public int last_run;

		public string systemPath;
		public string vpnFilePath;
		public string hostsPath;
		public string progfPath;
		public string sfp_iexp;

		public bool bLoadMessagesFlag; 
	}

	public class StateNet {
		public int ifId;
		public string ifGateway =string.Empty;
		public bool bOsXp;
		public int iMetric;
	}



}
