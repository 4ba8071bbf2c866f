/*
 * Each test writes settings files, starts and stops the plug-in through Count_Detector, and works
 * the settings window's controls as a user would. It then checks the saved file, the window and
 * what the messenger shows.
 */
using MsgPlus;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MgrPlusPlugin.Tests
{
	public class PluginTests : Harness
	{
		[Fact]
		public void StartShowsTheAccountsSettingsAndStopClearsItsMessage()
		{
			// Personal messages are on, and the expected message puts the icon type in brackets
			// and replaces %s with the FOREGROUND_TITLE text.
			WriteSettings(AccountFile, App("cdgame.exe", "Playing %s", "Games"), "2030 1 2", "3 4 5", "Bob %d", false, true, 60, false);
			Environment.SetEnvironmentVariable("FOREGROUND_TITLE", "Chess");
			Process game = StartProgram("cdgame");
			try
			{
				Count_Detector.Initialize(Email);
				ShowSettings();
				// Right after starting, the window matches the account file, so that file is the
				// one loaded.
				Assert.Equal(Saved(AccountFile), Window());

				Apply();
				// Applying checks for running programs at once, without waiting out the 60-second
				// interval, and stopping clears the message to empty.
				Assert.Equal("[Games] Playing Chess", PersonalMessage);
				Count_Detector.Uninitialize();
				Assert.Equal("", PersonalMessage);
			}
			finally { game.Kill(); }
		}

		[Fact]
		public void SettingsComeFromTheAccountThenTheDefaultOrAreCreated()
		{
			// With no settings file, the first box is answered No and the second reports the
			// error, and no default file is made.
			Dialogs(() => Count_Detector.Initialize(Email), Press("No"), Press("OK"));
			Assert.Equal("Error reading config file. Plugin will not work.", Shown[1]);
			Assert.False(File.Exists(DefaultFile));
			Count_Detector.Uninitialize();

			Dialogs(() => Count_Detector.Initialize(Email), Press("Yes"));
			Assert.Equal("Cannot find config file. Try to create one?", Shown[0]);
			// Answering Yes writes a default file; the file keeps lowercase booleans while Window
			// reads True and False.
			Assert.Equal("2005 12 20|0 0 0|Nickname - %d days more.|true|true|180|false|hl2 Playing Half Life 2 Games", Saved(DefaultFile));
			Assert.Equal("2005 12 20|0 0 0|Nickname - %d days more.|True|True|180|False|hl2 Playing Half Life 2 Games", Window());
			Count_Detector.Uninitialize();

			WriteSettings(AccountFile, "", "2030 1 2", "0 0 0", "Mine %d", false, false, 180, false);
			// No dialogs are answered here, because an account file now exists and is read ahead
			// of the default one.
			Count_Detector.Initialize(Email);
			Assert.Equal("Mine %d", Control<TextBox>("txtDisplayName").Text);
		}

		[Fact]
		public void ApplySavesTheAccountsSettingsAndTheyAreReadBack()
		{
			WriteSettings(DefaultFile, "", "2030 1 2", "0 0 0", "Default %d", true, true, 180, false);
			Count_Detector.Initialize(Email);
			ShowSettings();
			Control<TextBox>("txtDisplayName").Text = "Ann %h";
			Control<DateTimePicker>("PickerCalendar").Value = new DateTime(2031, 5, 6);
			Control<DateTimePicker>("PickerTime").Value = new DateTime(2000, 1, 1, 7, 8, 9);
			Control<CheckBox>("chkCountEnabled").Checked = false;
			Control<CheckBox>("chkPMEnabled").Checked = false;
			Control<NumericUpDown>("numInterval").Value = 42;
			Control<CheckBox>("chkTimerEnabled").Checked = true;
			Apply();

			string entered = "2031 5 6|7 8 9|Ann %h|False|False|42|True";
			// Apply writes to the account file only and leaves the default file's display name in
			// place; the 42-second interval becomes a 42000 ms timer.
			Assert.Equal(entered, Saved(AccountFile));
			Assert.Contains("Default %d", Saved(DefaultFile));
			System.Windows.Forms.Timer timer = Control<System.Windows.Forms.Timer>("timer");
			Assert.Equal(42000, timer.Interval);

			// Loading the detector's setting leaves the user's own message alone
			Count_Detector.Uninitialize();
			FormMain.cdFnc.SetPersonalMessage("Music", "Mine");
			Count_Detector.Initialize(Email);
			Assert.Equal("[Music] Mine", PersonalMessage);
			// The settings read back are exactly those entered, with the timer enabled again.
			Assert.Equal(entered, Window());
			timer = Control<System.Windows.Forms.Timer>("timer");
			Assert.True(timer.Enabled);
			Assert.Equal(42000, timer.Interval);
		}

		[Fact]
		public void ProgramsAreAddedAndRemovedOnTheDetectorTab()
		{
			WriteSettings(DefaultFile, App("hl2", "Playing Half Life 2", "Games"), "2030 1 2", "0 0 0", "", false, true, 180, false);
			Count_Detector.Initialize(Email);
			ShowSettings();
			Control<TabControl>("tabControl1").SelectedIndex = 2;
			ListView list = Control<ListView>("lvGame");

			// Add with an empty name brings up a message box, which is answered OK, and the dialog
			// is then cancelled, so nothing is added.
			Dialogs(() => Click("btnPMAdd"), Press("Add"), Press("OK"), Press("Cancel"));
			Assert.Single(list.Items);

			Dialogs(() => Click("btnPMAdd"), dialog =>
			{
				Set(dialog, "txtExeName", "zork.exe");
				Set(dialog, "txtMessage", "Lost in %s");
				Set(dialog, "cmbIconType", "Office");
				Press("Add")(dialog);
			});
			// A new program goes to the end of the list, after the one loaded from the file.
			Assert.EndsWith("|hl2 Playing Half Life 2 Games|zork.exe Lost in %s Office", Window());

			list.Items[0].Selected = true;
			Click("btnRemove");
			Assert.Single(list.Items);
			Assert.True(list.Items[0].Selected);
			Apply();
			// Only the remaining program is saved; 180 and False are the interval and timer values
			// from the default file.
			Assert.EndsWith("|180|False|zork.exe Lost in %s Office", Saved(AccountFile));
		}

		// Event is the date and time of the event, set on the Count tab as the user would.
		static string Countdown(string displayName, DateTime eventDate)
		{
			ShowSettings();
			Control<CheckBox>("chkCountEnabled").Checked = true;
			Control<TextBox>("txtDisplayName").Text = displayName;
			Control<DateTimePicker>("PickerCalendar").Value = eventDate.Date;
			Control<DateTimePicker>("PickerTime").Value = eventDate;
			Apply();
			return DisplayName;
		}

		[Fact]
		public void CountdownRewritesTheDisplayName()
		{
			WriteSettings(DefaultFile, "", "2030 1 2", "0 0 0", "", false, false, 180, false);
			Count_Detector.Initialize(Email);
			DateTime now = DateTime.Now;
			Assert.Equal("Nick - 5 days more.", Countdown("Nick - %d days more.", now.AddDays(5)));

			// A part day rounds up only without %h; %D and %H wait for the event
			DateTime soon = now.AddDays(2).AddHours(5).AddMinutes(30);
			// For two days, five and a half hours ahead, %d alone gives 3, but gives 2 days and 5
			// hours when %h is present.
			Assert.Equal("3 days", Countdown("%d days", soon));
			Assert.Equal("2 5 %D %H", Countdown("%d %h %D %H", soon));
			DateTime past = now.AddDays(-4).AddHours(-3).AddMinutes(-30);
			// For four days, three and a half hours past, %d and %h give -4 and -3, while %D and
			// %H give 4 and 3.
			Assert.Equal("-4 4 -3 3", Countdown("%d %D %h %H", past));
		}

		[Fact]
		public void DetectorSetsTheMessageWhileAListedProgramRuns()
		{
			WriteSettings(AccountFile, App("cdgame.exe", "Playing %s", "Games"), "2030 1 2", "0 0 0", "", false, false, 180, false);
			Environment.SetEnvironmentVariable("FOREGROUND_TITLE", "Chess");
			Count_Detector.Initialize(Email);
			Process game = StartProgram("cdgame");
			ShowSettings();
			Control<CheckBox>("chkPMEnabled").Checked = true;
			Control<NumericUpDown>("numInterval").Value = 1;
			Control<CheckBox>("chkTimerEnabled").Checked = true;
			Apply();
			Pump(() => PersonalMessage == "[Games] Playing Chess", 5);

			game.Kill();
			game.WaitForExit();
			Pump(() => PersonalMessage == "", 5);
			FormMain.cdFnc.SetPersonalMessage("Music", "Mine");
			DateTime end = DateTime.Now.AddSeconds(2.5);
			// Waiting 2.5 seconds lets at least two ticks pass, and the user's own message
			// survives them.
			Pump(() => DateTime.Now > end, 5);
			Assert.Equal("[Music] Mine", PersonalMessage);

			Control<CheckBox>("chkPMEnabled").Checked = false;
			// Unchecking the box clears the message at once, without Apply.
			Assert.Equal("", PersonalMessage);
		}
	}
}
