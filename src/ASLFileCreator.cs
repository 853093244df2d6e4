/*
 * Builds an auto splitter script from embedded text templates and writes it to a .asl file the
 * user picks. Generate shows a save dialog named after Data.Game's process. On OK it joins nine
 * template blocks in a fixed order, and each block fills its placeholders from the public
 * properties. The start, split, reset and shutdown blocks become empty strings when the properties
 * they depend on are empty. Set all properties before calling Generate; SplitFrom and ExtraLoads
 * must not be null, since their Length is read.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using UnityASLGen.LiveSplit;

namespace UnityASLGen.Helpers
{
	public class ASLFileCreator
	{
		private SaveFileDialog SaveDialog = new SaveFileDialog()
		{
			Filter = "Auto Splitter Scripts (*.asl)|*.asl",
			DefaultExt = "asl",
			Title = "Save file..."
		};

		public void Generate()
		{
			// Suggests the process name with spaces removed, e.g. "My Game" becomes "MyGame";
			// DefaultExt supplies the .asl extension.
			SaveDialog.FileName = Data.Game.ProcessName.Replace(" ", "");

			if (SaveDialog.ShowDialog() == DialogResult.OK)
			{
				// The concatenation order sets the order of the blocks in the output; cancelling
				// the dialog writes nothing.
				string text = StateBlock() + StartupBlock() + InitBlock() + UpdateBlock() + StartBlock() + SplitBlock() + ResetBlock() + IsLoadingBlock() + ShutdownBlock();
				System.IO.File.WriteAllText(SaveDialog.FileName, text);
			}
		}

		private string StateBlock()
		{
			return Properties.Resources.StateBlock.Replace("$ProcessName$", Data.Game.ProcessName);
		}

		private string StartupBlock()
		{
			// With neither split scenes nor extra pauses, the whole startup block is left out.
			if (SplitFrom.Length == 0 && ExtraLoads.Length == 0)
				return string.Empty;

			string content = SplitFrom.Length == 0 ? string.Empty :
				Properties.Resources.SplitScenes.Replace("$Scenes$", string.Join(",\n", SplitFrom.Select(sc => "        \"" + sc + "\"")));
			// More than five extra loads are written one per indented line; five or fewer stay on
			// one line, e.g. {"A","B"} gives  "A", "B" .
			string pauses = ExtraLoads.Length == 0 ? string.Empty :
				ExtraLoads.Length > 5 ? Properties.Resources.AdditionalPauses.Replace("$Scenes$", "\n" + string.Join(",\n", ExtraLoads.Select(sc => "        \"" + sc + "\"")) + "\n    ") :
				Properties.Resources.AdditionalPauses.Replace("$Scenes$", " " + string.Join(", ", ExtraLoads.Select(sc => "\"" + sc + "\"")) + " ");

			// The settings-and-done-collection text is appended only when split scenes exist, the
			// same condition that ShutdownBlock checks.
			string block = content + pauses + (SplitFrom.Length == 0 ? string.Empty : Properties.Resources.SettingsAndDoneCollection);
			return Properties.Resources.StartupBlock.Replace("$Content$", block);
		}

		private string InitBlock()
		{
			var is64Bit = Data.Game.Is64Bit();
			// The signature and both offsets are picked by Is64Bit; ExtraOffset is written in hex,
			// e.g. 32 becomes "0x20".
			return Properties.Resources.InitBlock
				.Replace("$Signature$", is64Bit ? Properties.Resources._64BitSignature.Replace("$SceneSig$", SceneSig) : Properties.Resources._32BitSignature.Replace("$SceneSig$", SceneSig))
				.Replace("$LargeOffset$", is64Bit ? "0x48" : "0x28")
				.Replace("$SmallOffset$", is64Bit ? "0x28" : "0x18")
				.Replace("$MaxPathLength$", MaxPathLength.ToString())
				.Replace("$ExtraOffset$", "0x" + ExtraOffset.ToString("X"));
		}

		private string UpdateBlock()
		{
			return Properties.Resources.UpdateBlock;
		}

		private string StartBlock()
		{
			if (string.IsNullOrEmpty(StartFrom))
				return string.Empty;

			// Without StartTo, start fires on any scene change away from StartFrom; with it, the
			// old scene must be StartFrom and the current scene StartTo.
			var old = string.IsNullOrEmpty(StartTo) ? "old.ThisScene != current.ThisScene" : "old.ThisScene == \"" + StartFrom + "\"";
			var current = string.IsNullOrEmpty(StartTo) ? "old.ThisScene == \"" + StartFrom + "\"" : "current.ThisScene == \"" + StartTo + "\"";
			return Properties.Resources.StartBlock
				.Replace("$OldCondition$", old)
				.Replace("$CurrentCondition$", current);
		}

		private string SplitBlock()
		{
			if (SplitFrom.Length == 0)
				return string.Empty;

			// The leading newline and trailing && let this optional NextScene test sit inside the
			// template's condition.
			string toCondition = string.IsNullOrEmpty(SplitTo) ? string.Empty : "\n        current.NextScene == \"" + SplitTo + "\" &&";
			return Properties.Resources.SplitBlock
				.Replace("$ToCondition$", toCondition);
		}

		private string ResetBlock()
		{
			if (string.IsNullOrEmpty(ResetTo))
				return string.Empty;

			// Without ResetFrom, a change into ResetTo from any other scene triggers a reset.
			var old = string.IsNullOrEmpty(ResetFrom) ? "old.ThisScene != current.ThisScene" : "old.ThisScene == \"" + ResetFrom + "\"";
			var current = "current.ThisScene == \"" + ResetTo + "\"";
			return Properties.Resources.ResetBlock
				.Replace("$OldCondition$", old)
				.Replace("$CurrentCondition$", current);
		}

		private string IsLoadingBlock()
		{
			// The AdditionalPauses check is added only when ExtraLoads has entries, matching the
			// list declared in StartupBlock.
			return Properties.Resources.IsLoadingBlock.Replace("$AdditionalPauses$", ExtraLoads.Length == 0 ? string.Empty : " ||\n           vars.AdditionalPauses.Contains(current.ThisScene)");
		}

		private string ShutdownBlock()
		{
			if (SplitFrom.Length == 0)
				return string.Empty;

			return Properties.Resources.ShutdownBlock;
		}

		public int ExtraOffset { get; set; }
		public string StartFrom { get; set; }
		public string StartTo { get; set; }
		public string[] SplitFrom { get; set; }
		public string SplitTo { get; set; }
		public string ResetFrom { get; set; }
		public string ResetTo { get; set; }
		public string[] ExtraLoads { get; set; }
		public string SceneSig { get; set; }
		public int MaxPathLength { get; set; }
	}
}
