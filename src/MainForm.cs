/*
 * Builds a two-column form of labelled inputs and polls once a second, on a background task, for
 * processes that have a module named UnityPlayer.dll, showing them in the game list. Picking a
 * game stores it in Data.Game and enables Generate, which copies the inputs into an ASLFileCreator
 * and calls Generate. Closing the form cancels Data.TokenSource, which ends the polling loop.
 * While the dropdown is open, Data.InSelectionMode stops a poll from replacing the list.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using UnityASLGen.Helpers;

namespace UnityASLGen
{
	/// <summary>
	/// Lists the running Unity games and generates the script for the picked one.
	/// </summary>
	public class MainForm : Form
	{
		private TableLayoutPanel Table = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2 };
		private Label Help = new Label();
		private ComboBox Games = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "ProcessName" };
		private TextBox StartFrom = new TextBox(), StartTo = new TextBox(), SplitTo = new TextBox(), ResetFrom = new TextBox(), ResetTo = new TextBox(), SceneSig = new TextBox(),
			SplitFrom = new TextBox() { Multiline = true, Height = 60 }, ExtraLoads = new TextBox() { Multiline = true, Height = 60 };
		private NumericUpDown MaxPathLength = new NumericUpDown() { Maximum = 4096, Value = 255 },
			ExtraOffset = new NumericUpDown() { Maximum = 4096, Value = 0x10, Hexadecimal = true };
		private Button GenerateButton = new Button() { Text = "Generate", Enabled = false };

		public MainForm()
		{
			Text = "Unity ASL Generator";
			Width = 460;
			Height = 520;
			Table.ColumnStyles.Add(new ColumnStyle());
			Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			Row("", Help);
			Row("Game", Games);
			Row("Start from", StartFrom);
			Row("Start to", StartTo);
			Row("Split from", SplitFrom);
			Row("Split to", SplitTo);
			Row("Reset from", ResetFrom);
			Row("Reset to", ResetTo);
			Row("Extra loads", ExtraLoads);
			Row("Scene signature", SceneSig);
			Row("Max path length", MaxPathLength);
			Row("Extra offset (hex)", ExtraOffset);
			// Row fills rows 0 to 11, so the button takes row 12 in the field column.
			Table.Controls.Add(GenerateButton, 1, 12);
			Controls.Add(Table);
			Load += (s, e) => Task.Run(() =>
			{
				// Search runs at once, then WaitOne waits up to a second and returns true once the
				// token is cancelled, ending the loop.
				do
					Search();
				while (!Data.TokenSource.Token.WaitHandle.WaitOne(1000));
			});
			FormClosed += (s, e) => Data.TokenSource.Cancel();
			Games.DropDown += (s, e) => Data.InSelectionMode = true;
			Games.DropDownClosed += (s, e) => Data.InSelectionMode = false;
			Games.SelectedIndexChanged += Pick;
			GenerateButton.Click += (s, e) => new ASLFileCreator()
			{
				StartFrom = StartFrom.Text,
				StartTo = StartTo.Text,
				SplitFrom = Lines(SplitFrom),
				SplitTo = SplitTo.Text,
				ResetFrom = ResetFrom.Text,
				ResetTo = ResetTo.Text,
				ExtraLoads = Lines(ExtraLoads),
				SceneSig = SceneSig.Text,
				MaxPathLength = (int)MaxPathLength.Value,
				ExtraOffset = (int)ExtraOffset.Value
			}.Generate();
		}

		private void Row(string label, Control field)
		{
			field.Dock = DockStyle.Fill;
			// With two columns, the label and field flow into columns 0 and 1 of the next row.
			Table.Controls.Add(new Label() { Text = label, AutoSize = true });
			Table.Controls.Add(field);
		}

		private void Pick(object sender, EventArgs e)
		{
			// The selection is stored even when it is null, and then the button is disabled.
			GenerateButton.Enabled = (Data.Game = Games.SelectedItem as Process) != null;
		}

		private static string[] Lines(TextBox box)
		{
			// Whitespace-only lines are dropped and other lines kept unchanged, so "A", "" and "
			// " give just "A".
			return box.Lines.Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
		}

		internal void Search()
		{
			Data.FoundProcesses = Process.GetProcesses().Where(process =>
			{
				try
				{
					// Reading another process's modules can throw, and such a process is treated
					// as not running Unity.
					return process.Modules.Cast<ProcessModule>().Any(module => module.ModuleName == "UnityPlayer.dll");
				}
				catch
				{
					return false;
				}
			}).ToList();
			// Search runs on a pool thread, so control updates are marshalled to the UI thread.
			Invoke((Action)(() =>
			{
				Help.Text = Data.FoundProcesses.Count > 0 ? Data.FoundHelp : Data.NotFoundHelp;
				var same = Data.FoundProcesses.Select(p => p.Id).SequenceEqual(Games.Items.Cast<Process>().Select(p => p.Id));
				// The first pass always binds the list; later passes rebind only when the process
				// IDs change.
				if (!(same && Data.FirstIterationCompleted) && !Data.InSelectionMode)
				{
					Games.DataSource = Data.FoundProcesses;
					// Called directly so Data.Game and the button follow the new list's selection.
					Pick(null, null);
				}
			}));
			Data.FirstIterationCompleted = true;
		}
	}
}
