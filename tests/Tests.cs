/*
 * Checks the script text by calling ASLFileCreator's nonpublic block methods through reflection in
 * a fixed order and joining their output. It also checks MainForm.Search by mapping a file named
 * UnityPlayer.dll into the test process and expecting that process to be found, then not found
 * once the mapping is disposed.
 */
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using UnityASLGen.Helpers;
using Xunit;

namespace UnityASLGen.Tests
{
	public class Tests
	{
		private static string Script(ASLFileCreator creator)
		{
			// The state line is expected to name this process.
			Data.Game = Process.GetCurrentProcess();
			return string.Concat(new[] { "StateBlock", "StartupBlock", "InitBlock", "UpdateBlock", "StartBlock", "SplitBlock", "ResetBlock", "IsLoadingBlock", "ShutdownBlock" }
				.Select(name => typeof(ASLFileCreator).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, null)));
		}

		[Fact]
		public void GeneratesTheScriptForTheGame()
		{
			// ExtraOffset 26 shows up as 0x1A in the output, while MaxPathLength 9 shows up
			// unchanged.
			var text = Script(new ASLFileCreator() { StartFrom = "M", SplitFrom = new[] { "A", "B" }, ResetTo = "M", ExtraLoads = new[] { "C" }, SceneSig = "8B", MaxPathLength = 9, ExtraOffset = 26 });
			Assert.StartsWith("state(\"" + Data.Game.ProcessName + "\") {}\n\nstartup\n{\n    vars.SplitScenes = new List<string>\n    {\n        \"A\",\n        \"B\"\n    };\n    vars.AdditionalPauses = new List<string> { \"C\" };\n", text);
			Assert.Contains("(7, \"8B\");", text);
			Assert.Contains("0x48, 0x1A, 0x0), 9);", text);
			Assert.Contains("current.ThisScene && old.ThisScene == \"M\";", text);
			Assert.Contains("current.ThisScene && current.ThisScene == \"M\";", text);
			Assert.EndsWith("ClearDone;\n}\n", text);
			Assert.DoesNotContain("$", text);
		}

		[Fact]
		public void BlocksAndConditionsFollowTheEntries()
		{
			var bare = Script(new ASLFileCreator() { SplitFrom = new string[0], ExtraLoads = new string[0] });
			// An empty creator must leave out the optional blocks, join nothing with || and leave
			// no run of blank lines.
			Assert.DoesNotContain(new[] { "startup", "start\n", "split", "reset", "shutdown", "||", "\n\n\n" }, bare.Contains);
			// The single load "C" in the first test stays on one line, but these six loads go one
			// per line.
			var full = Script(new ASLFileCreator() { StartFrom = "A", StartTo = "B", SplitFrom = new[] { "A" }, SplitTo = "B", ResetFrom = "B", ResetTo = "A", ExtraLoads = "1 2 3 4 5 6".Split() });
			Assert.Contains("old.ThisScene == \"A\" && current.ThisScene == \"B\";", full);
			Assert.Contains("old.ThisScene == \"B\" && current.ThisScene == \"A\";", full);
			Assert.Contains("&&\n        current.NextScene == \"B\" &&\n", full);
			Assert.Contains("{\n        \"1\",\n        \"2\",", full);
		}

		[Fact]
		public void FindsTheProcessesThatLoadUnityPlayer()
		{
			var form = new MainForm();
			// Reading Handle creates the window handle, which Invoke in Search needs.
			_ = form.Handle;
			// The table is the form's only control, and its second child is Help, added right
			// after the first, empty label.
			var help = form.Controls[0].Controls[1];
			using (var file = MemoryMappedFile.CreateFromFile("UnityPlayer.dll", FileMode.Create, null, 4096))
			using (file.CreateViewAccessor())
			{
				form.Search();
				Assert.Contains(Data.FoundProcesses, process => process.Id == Process.GetCurrentProcess().Id);
				Assert.Equal(Data.FoundHelp, help.Text);
			}
			// The mapping is disposed by now, so no Unity process should be found.
			form.Search();
			Assert.Equal(Data.NotFoundHelp, help.Text);
		}
	}
}
