/*
 * Settings window and background logic for a plugin that counts down to an event in the user's
 * display name and sets a personal message while a listed program is in the foreground. Settings
 * live in an XML document with an applications list and a config list. GetConfig loads it into
 * cfgData and the controls; SetConfig writes the controls back, saves and reloads. Two timers
 * drive the work: timer runs on the configured interval, refreshing the name when the hour changes
 * and running CheckProcess, while timer2 refreshes the name several times shortly after start.
 * Name and message changes go out through the shared cdFnc object.
 */
using MsgPlus;
using System;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;
using System.IO;

namespace MgrPlusPlugin
{
	public partial class FormMain : System.Windows.Forms.Form
	{
	   /// <summary>
	   /// GetForegroundWindow returns the handle of the focused window. GetWindowText copies up to
	   /// nMaxCount characters of its title and returns the length copied, zero when there is none.
	   /// Handles are kept as int so CheckProcess can compare them with MainWindowHandle.ToInt32.
	   /// </summary>
	   [DllImport("user32.dll" )]
	   static extern int GetForegroundWindow();
	   [DllImport("user32.dll" )]
	   static extern int GetWindowText(int hWnd, StringBuilder lpString, int nMaxCount);
	
		//If it was not defined here, the plugin would not work properly.
		public static string msgEmailAdd;

		// These values will be initialised automantically by .Net Framework
		private struct PluginDetail
		{
			/// <summary>
			/// Shown in the window title and the About tab labels by the constructor.
			/// </summary>
			public static string Version = "Version: 1.4 Build 0";  // Plugin Version
			public static string Name = "Count Detector (.Net v1.1)";              // Main Title
			public static string Info = "Developer: Sam Rivers";
		}
		
		// Declare Config Data Structure
		private struct AppConfig
		{
			/// <summary>
			/// Parsed copy of the config items. GetConfig fills it, and the timers and BtnOkClick
			/// act on it rather than on the controls.
			/// </summary>
			public DateTime EventDate;
			public String DisplayName;
			public Boolean Counter;
			public Boolean Personal;
			/// <summary>
			/// Seconds, within the 1 to 900 range that numInterval allows.
			/// </summary>
			public Int32 Interval;
			public Boolean Timer;
		}
		
		// Declare External Classes 
		public static cd_functions cdFnc = new cd_functions();
 
		// Declare Private Vars
		XmlDocument XmlDoc = new XmlDocument();
		/// <summary>
		/// The plugin folder plus a Count Detector subfolder, ending in a backslash, so the account
		/// subfolder and file names are appended directly.
		/// </summary>
		static string cfgFilePath = "";
		AppConfig cfgData = new AppConfig();
		/// <summary>
		/// Time from now to the event, as last used for the display name. timer_Tick compares
		/// against its Hours to decide when to refresh.
		/// </summary>
		TimeSpan DateLeft;

		// for Detector
		bool IsPerMsgChanged = false;
		/// <summary>
		/// Name attribute of the applications item whose message is currently set, so CheckProcess
		/// does not resend it on every tick. It is empty when no message is set.
		/// </summary>
		string PerMsgName = "";
		/// <summary>
		/// Handle of the last foreground window that had a title. It is kept across ticks when the
		/// current window has none.
		/// </summary>
		int wndHandle = 0;

		// Functions to getting/setting the config data
		private void SetConfig()
		{

			// Writes go to the account's own subfolder, created here if missing, even when the
			// settings were loaded from the shared default file.
			if (!Directory.Exists(cfgFilePath + msgEmailAdd +"\\"))
				Directory.CreateDirectory(cfgFilePath + msgEmailAdd +"\\");
			// Get config from xml
			XmlNode docNode = XmlDoc.DocumentElement;

			XmlNodeList nodeList = docNode.SelectNodes("/count_detector/config/item");

			// Read atributes for each game
			string attrName;
			string attrValue = "";
			// Each config item takes its value from its control: the date as space-separated year
			// month day, the time as hour minute second, booleans as True or False, and the
			// interval as a whole number.
			foreach (XmlElement SubNode in nodeList)
			{
				attrName = SubNode.Attributes.GetNamedItem("name").Value;
			
				switch(attrName)
				{
					case "EventDate":
						DateTime setDate = PickerCalendar.Value;
						attrValue = setDate.Year + " " + setDate.Month + " " + setDate.Day;
						break;

					case "EventTime":
						DateTime setTime = PickerTime.Value;
						attrValue = setTime.Hour + " " + setTime.Minute + " " + setTime.Second;
						break;

					case "DisplayName":
						attrValue = txtDisplayName.Text;
						break;
					
					case "Counter":
						attrValue = chkCountEnabled.Checked.ToString();
						break;

					case "Personal":
						attrValue = chkPMEnabled.Checked.ToString();
						break;

					case "Interval":
						attrValue = numInterval.Value.ToString();
						break;

					// Taken from the timer itself, which chkTimerEnabled_CheckedChanged keeps
					// equal to the check box.
					case "Timer":
						attrValue = timer.Enabled.ToString();
						break;
				}

				SubNode.Attributes.GetNamedItem("value").Value = attrValue;

			}

			// Save confing data into xml file
			try
			{
				// Reloading right after saving puts the new values into cfgData and the timer, so
				// BtnOkClick acts on them.
				XmlDoc.Save(cfgFilePath + msgEmailAdd +"\\count_detector.xml");
				GetConfig();
			}			
			catch (Exception ex) 
			{
				System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
			}
		
		}

		/// <summary>
		/// Returns false when no file exists and the user declines to create one, or when loading
		/// or parsing fails. On success, cfgData, the controls, the timer, DateLeft and the program
		/// list all match the file.
		/// </summary>
		private bool GetConfig()
		{
			// The account's own file comes first, then the default one in the plugin folder.
			string cfgFile = cfgFilePath + msgEmailAdd + "\\count_detector.xml";
			if (!File.Exists(cfgFile))
				cfgFile = cfgFilePath + "count_detector.xml";
			// When neither file exists, CreateConfig writes the shared default, which is then
			// loaded below.
			if (!File.Exists(cfgFile) && !CreateConfig())
				return false;

			try
			{
				XmlDoc.Load(cfgFile);
				XmlNodeList nodeList = XmlDoc.SelectNodes("/count_detector/config/item");

				// Read the layouts written by SetConfig and CreateConfig
				string sDate = "", sTime = "";
				foreach (XmlElement SubNode in nodeList)
				{
					// Items with other names are skipped. Boolean.Parse ignores case, so both
					// CreateConfig's lowercase true and SetConfig's ToString output read back.
					string attrValue = SubNode.Attributes.GetNamedItem("value").Value;
					switch(SubNode.Attributes.GetNamedItem("name").Value)
					{
						case "EventDate":
							sDate = attrValue;
							break;

						case "EventTime":
							sTime = attrValue;
							break;

						case "DisplayName":
							cfgData.DisplayName = attrValue;
							break;

						case "Counter":
							cfgData.Counter = Boolean.Parse(attrValue);
							break;

						case "Personal":
							cfgData.Personal = Boolean.Parse(attrValue);
							break;

						case "Interval":
							cfgData.Interval = Int32.Parse(attrValue);
							break;

						case "Timer":
							cfgData.Timer = Boolean.Parse(attrValue);
							break;
					}
				}
				// Date and time are joined into six fields: year month day hour minute second. A
				// missing EventDate or EventTime item leaves fewer than six, and the resulting
				// exception lands in the catch below.
				string[] aEvent = (sDate + " " + sTime).Split(' ');
				cfgData.EventDate = new DateTime(Int32.Parse(aEvent[0]), Int32.Parse(aEvent[1]), Int32.Parse(aEvent[2]),
					Int32.Parse(aEvent[3]), Int32.Parse(aEvent[4]), Int32.Parse(aEvent[5]));

				// Show the values, so that SetConfig reads them back
				PickerCalendar.Value = cfgData.EventDate;
				// Both pickers hold the full event date and time, but SetConfig reads only the
				// date from one and only the time from the other.
				PickerTime.Value = cfgData.EventDate;
				txtDisplayName.Text = cfgData.DisplayName;
				chkCountEnabled.Checked = cfgData.Counter;
				// Loading the settings must not clear a personal message, as unticking does.
				chkPMEnabled.CheckedChanged -= new System.EventHandler(chkPMEnabled_CheckedChanged);
				chkPMEnabled.Checked = cfgData.Personal;
				chkPMEnabled.CheckedChanged += new System.EventHandler(chkPMEnabled_CheckedChanged);
				// numInterval allows only 1 to 900, so a stored interval outside that range throws
				// here and GetConfig returns false.
				numInterval.Value = cfgData.Interval;
				chkTimerEnabled.Checked = cfgData.Timer;

				// The interval is in seconds
				timer.Interval = cfgData.Interval * 1000;
				// The default of 180 seconds gives a 180000 ms tick. The timer runs only when the
				// Timer item is true.
				timer.Enabled = cfgData.Timer;

				// Starting from the loaded event means the first timer tick refreshes the name
				// only once the hour part changes.
				DateLeft = GetDateDiff(DateTime.Now, cfgData.EventDate);
				lvGameRefresh();
				return true;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Asks the user, then builds a fresh document with one sample program and every config
		/// item at its default. It saves to the shared plugin folder, not the account folder, and
		/// returns true only when the file is written.
		/// </summary>
		private bool CreateConfig()
		{
		DialogResult buttonPressed =  System.Windows.Forms.MessageBox.Show(this, "Cannot find config file. Try to create one?", "Config File Not Found.", MessageBoxButtons.YesNo , MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);

		// Get out quickly if no button was pressed 
		if (buttonPressed == DialogResult.No)
			return false;

		// Create Directory
		if (!Directory.Exists(cfgFilePath))
			Directory.CreateDirectory(cfgFilePath);
			
		// declaration
		XmlDoc.AppendChild(XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "no"));

		// The root element must exist before the applications and config lists are attached to it
		// through SelectSingleNode.
		XmlElement newElement = XmlDoc.CreateElement("count_detector");
		XmlDoc.AppendChild(newElement);

		// Create applications element and element
		newElement = XmlDoc.CreateElement("applications");
		XmlElement subElement;

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "hl2");
		subElement.SetAttribute("icon", "Games");
		subElement.SetAttribute("message", "Playing Half Life 2");

		newElement.AppendChild(subElement);
		XmlDoc.SelectSingleNode("/count_detector").AppendChild(newElement);
		
		// Create element and element
		newElement = XmlDoc.CreateElement("config");

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "EventDate");
		subElement.SetAttribute("value", "2005 12 20");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "EventTime");
		subElement.SetAttribute("value", "0 0 0");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "DisplayName");
		// SetNewDisplayName replaces %d in this default with the days left.
		subElement.SetAttribute("value", "Nickname - %d days more.");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "Counter");
		subElement.SetAttribute("value", "true");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "Personal");
		subElement.SetAttribute("value", "true");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "Interval");
		subElement.SetAttribute("value", "180");
		newElement.AppendChild(subElement);

		subElement = XmlDoc.CreateElement("item");
		subElement.SetAttribute("name", "Timer");
		subElement.SetAttribute("value", "false");
		newElement.AppendChild(subElement);

		XmlDoc.SelectSingleNode("/count_detector").AppendChild(newElement);
		
		// Save document
		try
		{
			XmlDoc.Save(cfgFilePath + "count_detector.xml");
			return true;
		}			
		catch (Exception ex) 
		{
		System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
		return false;
		}
		
		}

		// for Detector Add game
		public void AddGame(string cfgGameName, string cfgGameMessage, string cfgIconType)
		{
		// node
		XmlElement subElement = XmlDoc.CreateElement("item");
		// Appends to the in-memory applications list only; it reaches disk when SetConfig next
		// saves the document. The name may end in .exe, which CheckProcess strips.
		subElement.SetAttribute("name", cfgGameName);
		subElement.SetAttribute("icon", cfgIconType);
		subElement.SetAttribute("message", cfgGameMessage);
		// Get parent Node

		XmlNode root = XmlDoc.SelectSingleNode("/count_detector/applications");
	
		root.AppendChild(subElement);

		}

		/// <summary>
		/// Removes, in memory, only the first item with a matching name. The break also stops
		/// iterating the list once it has changed.
		/// </summary>
		private void RemoveGame(string cfgGameName)
		{
			// Get config from xml
			XmlNode docNode = XmlDoc.DocumentElement;

			XmlNodeList nodeList = docNode.SelectNodes("/count_detector/applications/item");

			// Read atributes for each game
			foreach (XmlElement SubNode in nodeList)
				if (SubNode.Attributes.GetNamedItem("name").Value == cfgGameName)
				{
					SubNode.ParentNode.RemoveChild(SubNode);
					break;
				}

		}

		// for Countdowner
		private TimeSpan GetDateDiff(DateTime startDate, DateTime endDate)
		{
			// Positive while the event is ahead, negative once it has passed.
			return endDate.Subtract( startDate );
		}
		/// <summary>
		/// Builds the name from cfgData.DisplayName and DateLeft and sends it only when a %h, %H,
		/// %d or %D marker was present. Example: with 3 days 5 hours left and no hour marker, %d
		/// becomes 4, because remaining hours round the day count up. With %h also present, %d
		/// becomes 3 and %h becomes 5.
		/// </summary>
		private void SetNewDisplayName()
		{
			bool bSet = false;
			string newDN = cfgData.DisplayName;

			int iDH;		
			// replace %h with hours
			if (newDN.IndexOf("%h") > -1 || newDN.IndexOf("%H") > -1)
			{
				iDH = DateLeft.Hours;
				newDN = newDN.Replace("%h", DateLeft.Hours.ToString()) ;
				// %H, the absolute hour count, is replaced only after the event has passed; before
				// that it stays in the text.
				if (DateLeft.Hours < 0)
				{
					iDH = -iDH;
					newDN = newDN.Replace("%H", iDH.ToString()) ;
				}

				bSet = true;
			}
			
			int iDD;
			//  replace %d with days
			if (newDN.IndexOf("%d") > -1 || newDN.IndexOf("%D") > -1)
			{
				iDD = DateLeft.Days;
				// bSet is true here only when an hour marker was replaced, so days round up only
				// when hours are not shown separately.
				if (!bSet && DateLeft.Hours > 0)
					iDD++;
				
				newDN = newDN.Replace("%d", iDD.ToString()) ;

				// Like %H, %D shows the absolute day count after the event, so -2 days shows as 2.
				if (DateLeft.Days < 0)
				{
					iDD = -iDD;
					newDN = newDN.Replace("%D", iDD.ToString()) ;
				}
				bSet = true;
			}
			
			if (bSet)
				cdFnc.SetNewName(newDN);

		}

		// Methods for Detector

		private bool CheckProcess()
		{
		// Returns true when a listed program owns the foreground window. A match with a different
		// program than last time sets that program's message, with %s replaced by the window
		// title. No match clears a message this method set earlier.
		bool bFound = false;
		int hwnd;
		StringBuilder title = new StringBuilder(256);

		hwnd = GetForegroundWindow();
		// Only a window with a title replaces wndHandle, so a title-less foreground window keeps
		// the previous match.
		if (GetWindowText(hwnd, title, 256) > 0)
			wndHandle = hwnd;

		Process[] requiredProcess;
		
		// Get config from xml
		XmlNode docNode = XmlDoc.DocumentElement;

		XmlNodeList nodeList = docNode.SelectNodes("/count_detector/applications/item");

		// Read atributes for each game
		foreach (XmlElement SubNode in nodeList)
		{
		
			string attrName;
			attrName = SubNode.Attributes.GetNamedItem("name").Value;
			
			// A trailing .exe is removed because Process.GetProcessesByName takes the name without
			// extension, so game.exe becomes game. The comparison is case-sensitive.
			string[] exeName = attrName.Split(new char[]{'.'});
			if (exeName != null && exeName[exeName.Length - 1] == "exe")
				attrName = attrName.Substring(0, attrName.Length - 4);

			requiredProcess = Process.GetProcessesByName( attrName );
			
			if (requiredProcess.Length > 0)
			{
				foreach (Process proc in requiredProcess)
				{
					// A running process counts only if its main window is the one last seen in
					// front.
					if (proc.MainWindowHandle.ToInt32() == wndHandle)
					{
						if (PerMsgName != 
							SubNode.Attributes.GetNamedItem("name").Value)
						{
							
							string newPM;
							newPM = SubNode.Attributes.GetNamedItem("message").Value;
							if (newPM.IndexOf("%s") > -1)
								newPM = newPM.Replace("%s", title.ToString());

							cdFnc.SetPersonalMessage(
								SubNode.Attributes.GetNamedItem("icon").Value, newPM);
							PerMsgName = SubNode.Attributes.GetNamedItem("name").Value;
						}
						// Set even when the message was already current, so the clearing branch
						// below knows a message is in place.
						IsPerMsgChanged = true;
						bFound = true;
						break;
					}
				}
				
				if (bFound) { break; }
			}

		}

		// Without a match, nothing is sent unless this method had set a message.
		if (!bFound && IsPerMsgChanged)
		{
			PerMsgName = "";
			IsPerMsgChanged = false;
			cdFnc.SetPersonalMessage("", "");
		}
		return bFound;

		}

		/// <summary>
		/// Rebuilds the program list from the applications items. ListView.Clear removes columns as
		/// well as items, so the current widths are read first and reused; 100, 150 and 70 apply
		/// when no columns exist yet.
		/// </summary>
		private void lvGameRefresh()
		{
			// Get previous column width
			int prevWidth_0, prevWidth_1, prevWidth_2;

			if (lvGame.Columns.Count != 0)
			{
				prevWidth_0 = lvGame.Columns[0].Width;
				prevWidth_1 = lvGame.Columns[1].Width;
				prevWidth_2 = lvGame.Columns[2].Width;
			}
			else
			{
				prevWidth_0 = 100;
				prevWidth_1 = 150;
				prevWidth_2 = 70;
			}
			
			// Clear old items
			lvGame.Clear();			
			lvGame.Columns.Add("Exe Name", prevWidth_0, HorizontalAlignment.Left);
			lvGame.Columns.Add("Personal Message", prevWidth_1, HorizontalAlignment.Left);
			lvGame.Columns.Add("Icon Type", prevWidth_2, HorizontalAlignment.Left);

			// Get config from xml
			XmlNode docNode = XmlDoc.DocumentElement;

			XmlNodeList nodeList = docNode.SelectNodes("/count_detector/applications/item");

			// Read atributes for each game
			string[] aListItem = new string[3];
			foreach (XmlElement SubNode in nodeList)
			{
				aListItem[0] = SubNode.Attributes.GetNamedItem("name").Value;
				aListItem[1] = SubNode.Attributes.GetNamedItem("message").Value;
				aListItem[2] = SubNode.Attributes.GetNamedItem("icon").Value;
			
				ListViewItem lstItem = new ListViewItem(aListItem);
				lvGame.Items.Add(lstItem);

			}
		}

		/// <summary>
		/// The plugin directory and the account address are set before loading because GetConfig
		/// builds its paths from both. cfgData gets defaults first so its fields are set even if
		/// loading fails.
		/// </summary>
		public FormMain()
		{

			InitializeComponent();

			
			// Set path where config files are saved
			RegistryKey tkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Patchou\MsgPlus2");
			String PluginDir = (String)tkey.GetValue("PluginDir");
			cfgFilePath = PluginDir + "\\Count Detector\\";
			tkey.Close();
            
			msgEmailAdd = Count_Detector.msgUserEmail; 
			
			cfgData.Counter = false;
			cfgData.Personal = false;
			cfgData.Timer = false;
			cfgData.DisplayName = "";
			cfgData.EventDate = DateTime.Now;
			cfgData.Interval = 180;

			// Get Config file
			if (!GetConfig())
				System.Windows.Forms.MessageBox.Show("Error reading config file. Plugin will not work.");

				// timer2 starts whether or not the config loaded, with a first delay of 10
				// seconds.
				timer2.Interval = 10000;
				timer2.Enabled = true;

			// initialise Plugin Detail
			this.Text = PluginDetail.Name;
			lblVersion.Text = PluginDetail.Version;
			lblCopyright.Text = PluginDetail.Info;

		}

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabTimer;
		private System.Windows.Forms.GroupBox grpTimer;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox chkTimerEnabled;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown numInterval;
		private System.Windows.Forms.TabPage tabCount;
		private System.Windows.Forms.GroupBox grpCounter;
		private System.Windows.Forms.CheckBox chkCountEnabled;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDisplayName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker PickerCalendar;
		private System.Windows.Forms.TabPage tabDetector;
		private System.Windows.Forms.GroupBox grpMessage;

		private System.Windows.Forms.ListView lvGame;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.CheckBox chkPMEnabled;
		private System.Windows.Forms.Button btnPMAdd;
		private System.Windows.Forms.TabPage tabAbout;
		private System.Windows.Forms.GroupBox grpAbout;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.DateTimePicker PickerTime;
		private System.Windows.Forms.Label label5;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Designer layout of four tabs plus Apply and Cancel, and the wiring of the timer, button
		/// and check box handlers. numInterval is limited to 1 through 900 and starts at 180.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			btnOk = new System.Windows.Forms.Button();
			timer = new System.Windows.Forms.Timer(components);
			timer2 = new System.Windows.Forms.Timer(components);
			btnCancel = new System.Windows.Forms.Button();
			tabControl1 = new System.Windows.Forms.TabControl();
			tabTimer = new System.Windows.Forms.TabPage();
			grpTimer = new System.Windows.Forms.GroupBox();
			label4 = new System.Windows.Forms.Label();
			chkTimerEnabled = new System.Windows.Forms.CheckBox();
			label3 = new System.Windows.Forms.Label();
			numInterval = new System.Windows.Forms.NumericUpDown();
			tabCount = new System.Windows.Forms.TabPage();
			grpCounter = new System.Windows.Forms.GroupBox();
			label5 = new System.Windows.Forms.Label();
			PickerTime = new System.Windows.Forms.DateTimePicker();
			chkCountEnabled = new System.Windows.Forms.CheckBox();
			label2 = new System.Windows.Forms.Label();
			txtDisplayName = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			PickerCalendar = new System.Windows.Forms.DateTimePicker();
			tabDetector = new System.Windows.Forms.TabPage();
			grpMessage = new System.Windows.Forms.GroupBox();
			lvGame = new System.Windows.Forms.ListView();
			btnRemove = new System.Windows.Forms.Button();
			chkPMEnabled = new System.Windows.Forms.CheckBox();
			btnPMAdd = new System.Windows.Forms.Button();
			tabAbout = new System.Windows.Forms.TabPage();
			grpAbout = new System.Windows.Forms.GroupBox();
			lblVersion = new System.Windows.Forms.Label();
			lblCopyright = new System.Windows.Forms.Label();
			tabControl1.SuspendLayout();
			tabTimer.SuspendLayout();
			grpTimer.SuspendLayout();
			numInterval.BeginInit();
			tabCount.SuspendLayout();
			grpCounter.SuspendLayout();
			tabDetector.SuspendLayout();
			grpMessage.SuspendLayout();
			tabAbout.SuspendLayout();
			grpAbout.SuspendLayout();
			SuspendLayout();
			// 
			// btnOk
			// 
			btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnOk.Location = new System.Drawing.Point(191, 272);
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size(95, 24);
			btnOk.TabIndex = 9;
			btnOk.Text = "Apply";
			btnOk.Click += new System.EventHandler(BtnOkClick);
			// 
			// timer
			// 
			timer.Tick += new System.EventHandler(timer_Tick);
			// 
			// timer2
			// 
			timer2.Tick += new System.EventHandler(timer2_Tick);
			// 
			// btnCancel
			// 
			btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnCancel.Location = new System.Drawing.Point(292, 272);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(95, 24);
			btnCancel.TabIndex = 10;
			btnCancel.Text = "Cancel";
			btnCancel.Click += new System.EventHandler(btnCancel_Click);
			// 
			// tabControl1
			// 
			tabControl1.Controls.Add(tabTimer);
			tabControl1.Controls.Add(tabCount);
			tabControl1.Controls.Add(tabDetector);
			tabControl1.Controls.Add(tabAbout);
			tabControl1.Location = new System.Drawing.Point(12, 12);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new System.Drawing.Size(375, 254);
			tabControl1.TabIndex = 11;
			// 
			// tabTimer
			// 
			tabTimer.Controls.Add(grpTimer);
			tabTimer.Location = new System.Drawing.Point(4, 22);
			tabTimer.Name = "tabTimer";
			tabTimer.Size = new System.Drawing.Size(367, 228);
			tabTimer.TabIndex = 0;
			tabTimer.Text = "Timer";
			// 
			// grpTimer
			// 
			grpTimer.Controls.Add(label4);
			grpTimer.Controls.Add(chkTimerEnabled);
			grpTimer.Controls.Add(label3);
			grpTimer.Controls.Add(numInterval);
			grpTimer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			grpTimer.Location = new System.Drawing.Point(17, 16);
			grpTimer.Name = "grpTimer";
			grpTimer.Size = new System.Drawing.Size(186, 81);
			grpTimer.TabIndex = 8;
			grpTimer.TabStop = false;
			grpTimer.Text = "Timer Settings";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(123, 36);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(43, 13);
			label4.TabIndex = 2;
			label4.Text = "seconds";
			// 
			// chkTimerEnabled
			// 
			chkTimerEnabled.Checked = true;
			chkTimerEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
			chkTimerEnabled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			chkTimerEnabled.Location = new System.Drawing.Point(91, 0);
			chkTimerEnabled.Name = "chkTimerEnabled";
			chkTimerEnabled.Size = new System.Drawing.Size(55, 17);
			chkTimerEnabled.TabIndex = 0;
			chkTimerEnabled.Text = "Enable";
			chkTimerEnabled.CheckedChanged += new System.EventHandler(chkTimerEnabled_CheckedChanged);
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(14, 36);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(38, 13);
			label3.TabIndex = 1;
			label3.Text = "Interval";
			// 
			// numInterval
			// 
			numInterval.Location = new System.Drawing.Point(63, 33);
			numInterval.Maximum = new decimal(new int[] {900, 0, 0, 0});
			numInterval.Minimum = new decimal(new int[] {1, 0, 0, 0});
			numInterval.Name = "numInterval";
			numInterval.Size = new System.Drawing.Size(44, 20);
			numInterval.TabIndex = 1;
			numInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			numInterval.Value = new decimal(new int[] {180, 0, 0, 0});
			// 
			// tabCount
			// 
			tabCount.Controls.Add(grpCounter);
			tabCount.Location = new System.Drawing.Point(4, 22);
			tabCount.Name = "tabCount";
			tabCount.Size = new System.Drawing.Size(367, 228);
			tabCount.TabIndex = 1;
			tabCount.Text = "Count";
			// 
			// grpCounter
			// 
			grpCounter.Controls.Add(label5);
			grpCounter.Controls.Add(PickerTime);
			grpCounter.Controls.Add(chkCountEnabled);
			grpCounter.Controls.Add(label2);
			grpCounter.Controls.Add(txtDisplayName);
			grpCounter.Controls.Add(label1);
			grpCounter.Controls.Add(PickerCalendar);
			grpCounter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			grpCounter.Location = new System.Drawing.Point(6, 16);
			grpCounter.Name = "grpCounter";
			grpCounter.Size = new System.Drawing.Size(278, 140);
			grpCounter.TabIndex = 5;
			grpCounter.TabStop = false;
			grpCounter.Text = "Counter Settings";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(20, 55);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(69, 13);
			label5.TabIndex = 9;
			label5.Text = "Time of Event";
			// 
			// PickerTime
			// 
			PickerTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			PickerTime.Location = new System.Drawing.Point(95, 51);
			PickerTime.Name = "PickerTime";
			PickerTime.ShowUpDown = true;
			PickerTime.Size = new System.Drawing.Size(85, 20);
			PickerTime.TabIndex = 8;
			// 
			// chkCountEnabled
			// 
			chkCountEnabled.Checked = true;
			chkCountEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
			chkCountEnabled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			chkCountEnabled.Location = new System.Drawing.Point(102, 0);
			chkCountEnabled.Name = "chkCountEnabled";
			chkCountEnabled.Size = new System.Drawing.Size(55, 17);
			chkCountEnabled.TabIndex = 2;
			chkCountEnabled.Text = "Enable";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(20, 83);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(68, 13);
			label2.TabIndex = 7;
			label2.Text = "Display Name";
			// 
			// txtDisplayName
			// 
			txtDisplayName.Location = new System.Drawing.Point(95, 80);
			txtDisplayName.MaxLength = 256;
			txtDisplayName.Name = "txtDisplayName";
			txtDisplayName.Size = new System.Drawing.Size(125, 20);
			txtDisplayName.TabIndex = 4;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(20, 29);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(69, 13);
			label1.TabIndex = 5;
			label1.Text = "Date of Event";
			// 
			// PickerCalendar
			// 
			PickerCalendar.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			PickerCalendar.Location = new System.Drawing.Point(95, 25);
			PickerCalendar.Name = "PickerCalendar";
			PickerCalendar.Size = new System.Drawing.Size(85, 20);
			PickerCalendar.TabIndex = 3;
			// 
			// tabDetector
			// 
			tabDetector.Controls.Add(grpMessage);
			tabDetector.Location = new System.Drawing.Point(4, 22);
			tabDetector.Name = "tabDetector";
			tabDetector.Size = new System.Drawing.Size(367, 228);
			tabDetector.TabIndex = 2;
			tabDetector.Text = "Detector";
			// 
			// grpMessage
			// 
			grpMessage.Controls.Add(lvGame);
			grpMessage.Controls.Add(btnRemove);
			grpMessage.Controls.Add(chkPMEnabled);
			grpMessage.Controls.Add(btnPMAdd);
			grpMessage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			grpMessage.Location = new System.Drawing.Point(4, 16);
			grpMessage.Name = "grpMessage";
			grpMessage.Size = new System.Drawing.Size(360, 201);
			grpMessage.TabIndex = 9;
			grpMessage.TabStop = false;
			grpMessage.Text = "Detector Settings";
			// 
			// lvGame
			// 
			lvGame.FullRowSelect = true;
			lvGame.HideSelection = false;
			lvGame.Location = new System.Drawing.Point(10, 30);
			lvGame.Name = "lvGame";
			lvGame.Size = new System.Drawing.Size(340, 135);
			lvGame.Sorting = System.Windows.Forms.SortOrder.Ascending;
			lvGame.TabIndex = 6;
			lvGame.View = System.Windows.Forms.View.Details;
			// 
			// btnRemove
			// 
			btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnRemove.Location = new System.Drawing.Point(273, 171);
			btnRemove.Name = "btnRemove";
			btnRemove.Size = new System.Drawing.Size(78, 24);
			btnRemove.TabIndex = 8;
			btnRemove.Text = "Remove";
			btnRemove.Click += new System.EventHandler(btnRemove_Click);
			// 
			// chkPMEnabled
			// 
			chkPMEnabled.Checked = true;
			chkPMEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
			chkPMEnabled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			chkPMEnabled.Location = new System.Drawing.Point(105, 0);
			chkPMEnabled.Name = "chkPMEnabled";
			chkPMEnabled.Size = new System.Drawing.Size(55, 17);
			chkPMEnabled.TabIndex = 5;
			chkPMEnabled.Text = "Enable";
			chkPMEnabled.CheckedChanged += new System.EventHandler(chkPMEnabled_CheckedChanged);
			// 
			// btnPMAdd
			// 
			btnPMAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnPMAdd.Location = new System.Drawing.Point(189, 171);
			btnPMAdd.Name = "btnPMAdd";
			btnPMAdd.Size = new System.Drawing.Size(78, 24);
			btnPMAdd.TabIndex = 7;
			btnPMAdd.Text = "Add";
			btnPMAdd.Click += new System.EventHandler(btnPMAdd_Click);
			// 
			// tabAbout
			// 
			tabAbout.Controls.Add(grpAbout);
			tabAbout.Location = new System.Drawing.Point(4, 22);
			tabAbout.Name = "tabAbout";
			tabAbout.Size = new System.Drawing.Size(367, 228);
			tabAbout.TabIndex = 3;
			tabAbout.Text = "About";
			// 
			// grpAbout
			// 
			grpAbout.Controls.Add(lblVersion);
			grpAbout.Controls.Add(lblCopyright);
			grpAbout.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			grpAbout.Location = new System.Drawing.Point(19, 14);
			grpAbout.Name = "grpAbout";
			grpAbout.Size = new System.Drawing.Size(327, 169);
			grpAbout.TabIndex = 6;
			grpAbout.TabStop = false;
			grpAbout.Text = "Product Detail";
			// 
			// lblVersion
			// 
			lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			lblVersion.Location = new System.Drawing.Point(6, 45);
			lblVersion.Name = "lblVersion";
			lblVersion.Size = new System.Drawing.Size(315, 17);
			lblVersion.TabIndex = 3;
			lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblCopyright
			// 
			lblCopyright.FlatStyle = System.Windows.Forms.FlatStyle.System;
			lblCopyright.Location = new System.Drawing.Point(6, 97);
			lblCopyright.Name = "lblCopyright";
			lblCopyright.Size = new System.Drawing.Size(315, 36);
			lblCopyright.TabIndex = 2;
			lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// FormMain
			// 
			ClientSize = new System.Drawing.Size(398, 302);
			Controls.Add(tabControl1);
			Controls.Add(btnCancel);
			Controls.Add(btnOk);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			KeyPreview = true;
			MaximizeBox = false;
			Name = "FormMain";
			tabControl1.ResumeLayout(false);
			tabTimer.ResumeLayout(false);
			grpTimer.ResumeLayout(false);
			grpTimer.PerformLayout();
			numInterval.EndInit();
			tabCount.ResumeLayout(false);
			grpCounter.ResumeLayout(false);
			grpCounter.PerformLayout();
			tabDetector.ResumeLayout(false);
			grpMessage.ResumeLayout(false);
			tabAbout.ResumeLayout(false);
			grpAbout.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Apply saves and reloads, then refreshes the name and detector at once instead of waiting
		/// for a tick, and hides whichever form is active.
		/// </summary>
		void BtnOkClick(object sender, EventArgs e)
		{
			SetConfig();
			timer.Interval = cfgData.Interval * 1000;
			if (cfgData.Counter) SetNewDisplayName();
			if (cfgData.Personal) CheckProcess();

			Form.ActiveForm.Hide();
		}

		/// <summary>
		/// The name is refreshed only when the Hours part changes, for example from 2 days 5 hours
		/// to 2 days 4 hours, or from 1 day 0 hours to 0 days 23 hours. The detector runs on every
		/// tick.
		/// </summary>
		void timer_Tick(object sender, EventArgs e)
		{
			if (cfgData.Counter)
			{
				TimeSpan tnow = GetDateDiff(DateTime.Now, cfgData.EventDate);
				if (tnow.Hours != DateLeft.Hours)
				{
					DateLeft = tnow;
					SetNewDisplayName();
				}
			}
		
			if (cfgData.Personal) CheckProcess();

		}
		/// <summary>
		/// Each tick refreshes the name and lengthens the next wait by 10 seconds. After the
		/// eleventh tick the interval reaches 120000 ms and the timer stops; it stops at once when
		/// the counter is off.
		/// </summary>
		void timer2_Tick(object sender, EventArgs e)
		{
			if (cfgData.Counter)
			{
				timer2.Interval = timer2.Interval + 10000;
				SetNewDisplayName();

				if (timer2.Interval == 120000)
					timer2.Enabled = false;
			}
			else timer2.Enabled = false;
		}
		/// <summary>
		/// Hides without saving. Changed controls and list edits stay in place and are saved by the
		/// next Apply.
		/// </summary>
		void btnCancel_Click(object sender, EventArgs e)
		{
			Form.ActiveForm.Hide();
		}

		/// <summary>
		/// Takes effect at once, before Apply; SetConfig then saves this state as the Timer item.
		/// </summary>
		void chkTimerEnabled_CheckedChanged(object sender, EventArgs e)
		{
			timer.Enabled = chkTimerEnabled.Checked;
		}

		void chkPMEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!chkPMEnabled.Checked)
			{
				IsPerMsgChanged = false;
				PerMsgName = "";
				// Turning the detector off clears the message at once and resets the flag and the
				// last program, so Clean and CheckProcess do not clear it again and turning it on
				// sets it again.
				cdFnc.SetPersonalMessage("", "");
			}
		}
		void btnPMAdd_Click(object sender, EventArgs e)
		{
			frmAddGame frmGame = new frmAddGame();
			
			frmGame.ShowDialog();
		
			// Rebuilt from the document once the modal dialog closes.
			lvGameRefresh();
		}

		/// <summary>
		/// Removes each selected program from the document and the list. It then selects the item
		/// now at the first removed index, or the one before it when that index is past the end;
		/// removing the third of three selects the second.
		/// </summary>
		void btnRemove_Click(object sender, EventArgs e)
		{
			if (lvGame.SelectedItems.Count != 0)
			{
				int iIndex = lvGame.SelectedItems[0].Index;
				foreach (ListViewItem lstItem in lvGame.SelectedItems)
				{
					this.RemoveGame(lstItem.Text);
					lvGame.Items.Remove(lstItem);
				}
				if (lvGame.Items.Count != 0)
					if (lvGame.Items.Count == iIndex)
						lvGame.Items[iIndex-1].Selected = true;
					else
						lvGame.Items[iIndex].Selected = true;
			}
		}

		/// <summary>
		/// Clears the personal message only if the detector set one and has not cleared it since.
		/// </summary>
		public void Clean()
		{
			if (IsPerMsgChanged)
				cdFnc.SetPersonalMessage("", "");
		}
	}
}
