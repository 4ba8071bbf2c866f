/*
 * Gives each test its own plug-in folder, recorded under the registry key the plug-in reads, and
 * deletes it afterwards. Saved and Window reduce a settings file and the settings window to the
 * same pipe-joined text, so a test can compare them. Controls are read by reflection from
 * Count_Detector.frmMain. Pump and Dialogs keep the message loop running so that timers and modal
 * dialogs move on while a test waits.
 */
using MgrPlusPlugin;
using MsgPlus;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MgrPlusPlugin.Tests
{
	// Plays the host and the user: a plug-in folder of its own, the settings window's controls,
	// and what the stand-in messenger shows.
	public abstract class Harness : IDisposable
	{
		protected const string Email = "me@example.com";
		/// <summary>
		/// The N format gives 32 hex digits without dashes, so no two tests share a folder.
		/// </summary>
		protected readonly string PluginDir = Path.Combine(Path.GetTempPath(), "cd-test-" + Guid.NewGuid().ToString("N"));
		protected readonly List<string> Shown = new List<string>();

		protected Harness()
		{
			Directory.CreateDirectory(PluginDir);
			RegistryKey tkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Patchou\MsgPlus2");
			tkey.SetValue("PluginDir", PluginDir);
			tkey.Close();
		}

		public void Dispose()
		{
			// Tests that stop the plug-in themselves leave frmMain null, so only a plug-in that is
			// still running is stopped here before its folder is deleted.
			if (Count_Detector.frmMain != null)
				Count_Detector.Uninitialize();
			Directory.Delete(PluginDir, true);
		}

		protected string DefaultFile { get { return Path.Combine(PluginDir, "Count Detector", "count_detector.xml"); } }
		protected string AccountFile { get { return Path.Combine(PluginDir, "Count Detector", Email, "count_detector.xml"); } }

		protected static string App(string name, string message, string icon)
		{
			return "<item name=\"" + name + "\" icon=\"" + icon + "\" message=\"" + message + "\" />";
		}

		protected static void WriteSettings(string file, string apps, string date, string time, string displayName,
			bool counter, bool personal, int interval, bool timer)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// Rows follow the order Window lists them in, and a date such as 2030 1 2 and a time
			// such as 3 4 5 match its formats.
			string[,] items = { { "EventDate", date }, { "EventTime", time }, { "DisplayName", displayName },
				{ "Counter", counter.ToString() }, { "Personal", personal.ToString() },
				{ "Interval", interval.ToString() }, { "Timer", timer.ToString() } };
			string config = "";
			for (int i = 0; i < items.GetLength(0); i++)
				config += "<item name=\"" + items[i, 0] + "\" value=\"" + items[i, 1] + "\" />";
			File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><count_detector><applications>" + apps
				+ "</applications><config>" + config + "</config></count_detector>");
		}

		// The settings a file holds, in its own order and layout, then its programs.
		protected static string Saved(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			List<string> values = new List<string>();
			foreach (XmlElement item in doc.SelectNodes("/count_detector/config/item"))
				values.Add(item.GetAttribute("value"));
			foreach (XmlElement item in doc.SelectNodes("/count_detector/applications/item"))
				values.Add(item.GetAttribute("name") + " " + item.GetAttribute("message") + " " + item.GetAttribute("icon"));
			return string.Join("|", values);
		}

		// The same, as the settings window shows them.
		protected static string Window()
		{
			// For 2 January 2030 at 03:04:05 the pickers give 2030 1 2 and 3 4 5. Checked.ToString
			// always reads True or False.
			DateTime date = Control<DateTimePicker>("PickerCalendar").Value, time = Control<DateTimePicker>("PickerTime").Value;
			List<string> values = new List<string> { date.ToString("yyyy M d"), time.ToString("H m s"),
				Control<TextBox>("txtDisplayName").Text, Control<CheckBox>("chkCountEnabled").Checked.ToString(),
				Control<CheckBox>("chkPMEnabled").Checked.ToString(), Control<NumericUpDown>("numInterval").Value.ToString(),
				Control<CheckBox>("chkTimerEnabled").Checked.ToString() };
			foreach (ListViewItem row in Control<ListView>("lvGame").Items)
				values.Add(row.Text + " " + row.SubItems[1].Text + " " + row.SubItems[2].Text);
			return string.Join("|", values);
		}

		protected static T Control<T>(string name)
		{
			return (T)typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Count_Detector.frmMain);
		}

		protected static void Click(string button)
		{
			Control<Button>(button).PerformClick();
		}

		protected static void Pump(Func<bool> until, double seconds)
		{
			// Application.DoEvents lets timers and BeginInvoke callbacks on this thread run
			// between 20 ms checks, and the final assert turns a timeout into a failed test.
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!until() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(until(), "timed out");
		}

		// Opens the settings window as the host does, and waits until it has the focus.
		protected static void ShowSettings()
		{
			Count_Detector.Configure();
			Pump(() => Form.ActiveForm == Count_Detector.frmMain, 10);
		}

		protected static void Apply()
		{
			ShowSettings();
			Click("btnOk");
			// OK must leave the window hidden, because tests still read its controls through
			// frmMain afterwards.
			Assert.False(Count_Detector.frmMain.Visible);
		}

		// Runs act while the user answers the dialogs it opens, one step each, in turn. The texts
		// of the message boxes go to Shown.
		protected void Dialogs(Action act, params Action<Form>[] steps)
		{
			int next = 0;
			bool busy = false;
			Shown.Clear();
			// A modal dialog runs its own message loop, which still fires this timer, so the tick
			// can answer dialogs while act is blocked.
			System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer();
			poll.Interval = 50;
			poll.Tick += delegate
			{
				if (busy || next == steps.Length || Application.OpenForms.Count == 0)
					return;
				Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
				// Only the newest open form is taken, and it is skipped if it is the settings
				// window, not yet visible, or already closing with a DialogResult set.
				if (dialog is FormMain || !dialog.Visible || dialog.DialogResult != DialogResult.None)
					return;
				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null)
					Shown.Add((string)text.GetValue(dialog));
				// busy stops the next tick from taking the same dialog again before the queued
				// step has run; BeginInvoke runs the step after the tick returns.
				busy = true;
				Action<Form> step = steps[next++];
				dialog.BeginInvoke(new MethodInvoker(delegate { busy = false; step(dialog); }));
			};
			poll.Start();
			try { act(); }
			finally { poll.Dispose(); }
			// Every step must have been used, so an expected dialog that never opened fails the
			// test.
			Assert.Equal(steps.Length, next);
		}

		protected static Action<Form> Press(string button)
		{
			return dialog =>
			{
				foreach (System.Windows.Forms.Control c in dialog.Controls)
					if (c is Button && c.Text.Replace("&", "") == button)
					{
						((Button)c).PerformClick();
						return;
					}
				Assert.Fail("no button " + button);
			};
		}

		protected static void Set(Form dialog, string name, string text)
		{
			dialog.Controls[name].Text = text;
		}

		/// <summary>
		/// These read the display name and personal message that the messenger shows, as ANSI
		/// strings.
		/// </summary>
		[DllImport("user32")]
		static extern IntPtr MessengerDisplayName();
		[DllImport("user32")]
		static extern IntPtr MessengerPersonalMessage();

		protected static string DisplayName { get { return Marshal.PtrToStringAnsi(MessengerDisplayName()); } }
		protected static string PersonalMessage { get { return Marshal.PtrToStringAnsi(MessengerPersonalMessage()); } }

		// A running program of its own name, which the detector can look for.
		protected Process StartProgram(string name)
		{
			string exe = Path.Combine(PluginDir, name);
			// A copy of the sleep program under the chosen name, run for 60 seconds, gives a
			// process with that name; callers kill it.
			File.Copy("/bin/sleep", exe);
			return Process.Start(exe, "60");
		}
	}
}
