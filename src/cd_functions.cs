/*
 * Pushes text to running messenger windows through Win32 messages. SetNewName broadcasts the
 * address of a pinned string under a registered message name. SetPersonalMessage builds a
 * delimited string, wraps it in a copy-data record and sends that to each matching top-level
 * window. Both methods keep the string pinned only while their synchronous sends run.
 */
using System;
using System.Runtime.InteropServices;

namespace MgrPlusPlugin
{
	public class cd_functions
	{
		[DllImport("user32", EntryPoint = "FindWindowA")]
		private static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32", EntryPoint = "FindWindowExA")]
		private static extern int FindWindowEx(int hwndParent, int hwndChildAfter, string lpszClass, string lpszWindow);

		[DllImport("user32", EntryPoint = "RegisterWindowMessageA")]
		private static extern int RegisterWindowMessage(string lpString);

		[DllImport("user32", EntryPoint = "SendMessageA")]
		private static extern int SendMessage(int hWnd, int Msg, IntPtr wParam, int lParam);

		[DllImport("user32", EntryPoint = "SendMessageA")]
		private static extern int SendMessageEx(int hWnd, int Msg, int wParam, IntPtr lParam);

		private const int HWND_BROADCAST = 65535;

		private const short WM_COPYDATA = 74;

		private MSNData MsgData;

		public bool SetNewName(String sName)
		{
			GCHandle handle = GCHandle.Alloc(sName, GCHandleType.Pinned);
			int msgId = RegisterWindowMessage("MessengerPlus_SetName");
			// A send to HWND_BROADCAST waits for the receiving windows to handle it, so the pin
			// can be released straight afterwards.
			int ret = SendMessage(HWND_BROADCAST, msgId, handle.AddrOfPinnedObject(), 1);
			handle.Free();
			if (ret == 0)
			{
				return false;
			}
			return true;
		}

		public void SetPersonalMessage(String icoType, String msgStr)
		{
			String sPsmFormat = "\\0\\01\\0{0}\\0";
			String sFooter = "\\0\\0\\0WMContentID\\0\0";
			String sGfxFormat = "\\0Music\\00\\0{0} - {1}\\0\\0\\0\\0WMContentID\\0\0";
			String sData;
			int window = 0;

			// An empty msgStr sends the fixed sGfxFormat text. Otherwise icoType is inserted into
			// sPsmFormat, and msgStr goes between that prefix and sFooter.
			if (msgStr == "")
				sData = sGfxFormat;
			else
			{
				sPsmFormat = sPsmFormat.Insert(2, icoType);
				sData = sPsmFormat + msgStr + sFooter;
			}
			GCHandle handle = GCHandle.Alloc(sData, GCHandleType.Pinned);
			this.MsgData.dwData = 1351;
			this.MsgData.lpData = handle.AddrOfPinnedObject();
			// The count is in bytes, and C# strings hold two bytes per char, so 40 chars give 80.
			this.MsgData.cbData = sData.Length * 2;
			// WM_COPYDATA expects a pointer to the record in lParam, so the struct is copied into
			// unmanaged memory first.
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(this.MsgData));
			Marshal.StructureToPtr(this.MsgData, ptr, true);
			do
			{
				// Passing the last found handle as hwndChildAfter steps through each window of
				// this class in turn, and a result of 0 ends the loop.
				window = FindWindowEx(0, window, "MsnMsgrUIManager", null);
				if (window > 0)
					SendMessageEx(window, WM_COPYDATA, 0, ptr);
			} while (window != 0);
			Marshal.FreeHGlobal(ptr);
			handle.Free();
		}

		/// <summary>
		/// The fields follow the order WM_COPYDATA receivers read: tag, byte count, then data
		/// pointer.
		/// </summary>
		private struct MSNData
		{
			public int dwData;

			public int cbData;

			public IntPtr lpData;
		}
	}
}
