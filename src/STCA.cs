/*
 * Holds the shared logger and the logging flag that XApp.Instance_ready builds once per process.
 */
using DradaTo.GalraRel;

namespace DradaTo {
	class STCA {

		public ALogger logger;
		public bool dolog;
	}

}
