/*
 * Declares an empty internal class with no members in the XWin32 namespace.
 */
using System.Windows.Forms;

namespace DradaTo.XWin32 {
	class Exports {
	}
}
