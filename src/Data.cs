/*
 * Holds application-wide static state: the selected game process, help messages, scan and
 * selection flags, a cancellation source and the processes found.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityASLGen.Helpers
{
	public static class Data
	{
		public static Process Game;
		public static string FoundHelp = "To generate your file, select your game below.";
		public static string NotFoundHelp = "No processes referencing UnityPlayer.dll found!";
		public static bool FirstIterationCompleted = false;
		public static bool InSelectionMode = false;
		public static CancellationTokenSource TokenSource = new CancellationTokenSource();
		public static List<Process> FoundProcesses = new List<Process>();
	}
}
