using MsgPlus;
using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

// Plays the messenger add-on that loads the plug-in: Host.exe EMAIL PLUGIN_FOLDER
class Host
{
	static void Main(string[] args)
	{
		// The add-on's setup records where its plug-ins are
		RegistryKey tkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Patchou\MsgPlus2");
		tkey.SetValue("PluginDir", args[1]);
		tkey.Close();

		Count_Detector.Initialize(args[0]);
		Count_Detector.Configure();
		Console.WriteLine("Press Enter to stop the plug-in.");

		new Thread(delegate()
		{
			Console.ReadLine();
			Count_Detector.frmMain.BeginInvoke(new MethodInvoker(delegate()
			{
				Count_Detector.Uninitialize();
				Application.Exit();
			}));
		}) { IsBackground = true }.Start();
		Application.Run();
	}
}
