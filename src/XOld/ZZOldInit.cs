/*
 * Declares an empty internal class with no members in the XOld namespace.
 */
namespace DradaTo.XOld {
	class ZZOldInit {
	}
}
