using System;
using MgrPlusPlugin;

namespace MsgPlus
{
	// The class that the host calls: it starts the plug-in for an account, shows its settings
	// and stops it.
	public class Count_Detector
	{
		// Email of the account signed in, handed over by the host.
		public static string msgUserEmail;

		// The running settings window, also used by frmAddGame.
		public static FormMain frmMain;

		public static void Initialize(string userEmail)
		{
			msgUserEmail = userEmail;
			frmMain = new FormMain();
		}

		public static void Configure()
		{
			frmMain.Show();
			frmMain.Activate();
		}

		public static void Uninitialize()
		{
			frmMain.Clean();
			frmMain.Dispose();
			frmMain = null;
		}
	}
}
