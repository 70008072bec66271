using System.Drawing;
using System.IO;

namespace DradaTo.Properties {
	/// <summary>
	/// The program's files from src/Resources, embedded by the project file as
	/// DradaTo.Resources.name.
	/// </summary>
	internal class Resources {

		private static Stream intr_open(string name) {
			return typeof(Resources).Assembly.GetManifestResourceStream("DradaTo.Resources." + name);
		}

		internal static Icon AppIcon1 {
			get { return new Icon(intr_open("AppIcon1.ico")); }
		}

		internal static Image AppFull0 {
			get { return Image.FromStream(intr_open("AppFull0.png")); }
		}

		/// <summary>
		/// The VPN phonebook (.pbk) with its one entry, SABT1.
		/// </summary>
		internal static byte[] VPNOr1 {
			get {
				using (MemoryStream ms = new MemoryStream()) {
					intr_open("VPNOr1.pbk").CopyTo(ms);
					return ms.ToArray();
				}
			}
		}
	}
}
