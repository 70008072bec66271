using System;
using System.IO;
using System.Reflection;
using System.Threading;

using Xunit;

// The program works in the current folder, which is one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DradaTo.Tests {
	/// <summary>
	/// A fresh run folder as the current folder, with the stand-ins of stubs/bin first on PATH, so
	/// that no test reaches this machine's own route, browser or opener.
	/// </summary>
	static class TestRun {

		public static readonly string Top = find_top();

		public static string Enter() {
			string path = Environment.GetEnvironmentVariable("PATH");
			string bin = Path.Combine(Top, "stubs", "bin");
			if (!path.StartsWith(bin + ":")) {
				Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			}
			string dir = Path.Combine(Path.GetTempPath(), "dradato-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			return dir;
		}

		/// <summary>
		/// The lines the opener stand-ins recorded, once there are count of them or after ten
		/// seconds: they run beside the program.
		/// </summary>
		public static string[] Opened(int count) {
			for (int i = 0; i < 100 && opened_now().Length < count; i++) {
				Thread.Sleep(100);
			}
			return opened_now();
		}

		private static string[] opened_now() {
			return File.Exists("opened.txt") ? File.ReadAllLines("opened.txt") : new string[0];
		}

		public static T Field<T>(object obj, string name) {
			return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		public static object Call(object obj, string name, params object[] args) {
			return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
		}

		private static string find_top() {
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs", "bin"))) {
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}
}
