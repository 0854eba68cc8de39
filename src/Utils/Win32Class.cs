/*
 * Declares P/Invoke signatures for user32 and kernel32 window, messaging and global-atom
 * functions, plus a COPYDATASTRUCT layout for WM_COPYDATA. Handles and message parameters are
 * typed as UIntPtr, so their width follows the process's pointer size.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ElveRo.Evvotor.Converter.Utils
{
	internal static class Win32Class
	{
		[DllImport("user32.dll")]
		public static extern bool IsWindowEnabled(UIntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern bool EnableWindow(UIntPtr hWnd, bool bEnabled);

		[DllImport("user32.dll")]
		public static extern int GetWindowText(UIntPtr hWnd, [Out] StringBuilder lpString, int nMaxCount);

		// Finds a window by class name OR the window name(title). This function does not search child windows.
		[DllImport("user32.dll")]
		public static extern UIntPtr FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// SendMessage is imported under several names so that each import can carry the parameter
		/// types its message needs; this one takes plain handle-sized values for both parameters.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessageCLOSE(UIntPtr hWnd, uint iMsg, UIntPtr wParam, UIntPtr lParam);

		/// <summary>
		/// Passing the struct by reference makes the marshaller build a native COPYDATASTRUCT and
		/// pass its address as lParam.
		/// </summary>
		[DllImport("User32.Dll", EntryPoint = "SendMessage")]
		public static extern int SendMessageCOPYDATA(UIntPtr hWnd, uint iMsg, UIntPtr wParam, ref COPYDATASTRUCT cd);

		[DllImport("User32.Dll")]
		public static extern UIntPtr SendMessage(UIntPtr hWnd, uint uiMsg, UIntPtr wParam, UIntPtr lParam);

		[DllImport("User32.Dll")]
		public static extern UIntPtr PostMessage(UIntPtr hWnd, uint uiMsg, UIntPtr wParam, UIntPtr lParam);

		[DllImport("User32.Dll")]
		public static extern uint RegisterWindowMessage(string sMessage);

		[DllImport("User32.Dll")]
		public static extern bool ReplyMessage(UIntPtr lResult);

		[DllImport("kernel32.dll")]
		public static extern int GlobalSize(UIntPtr hmem);

		/// <summary>
		/// Fills lpBuffer with up to nSize characters and returns the count copied, or zero on
		/// failure.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern uint GlobalGetAtomName(ushort nAtom, [Out] StringBuilder lpBuffer, int nSize);

		[DllImport("Kernel32.dll")]
		public static extern ushort GlobalAddAtom(string lpString);

		[DllImport("Kernel32.dll")]
		public static extern ushort GlobalDeleteAtom(ushort nAtom);

		[DllImport("user32.dll")]
		public static extern bool InSendMessage();
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct COPYDATASTRUCT
	{
		public UIntPtr dwData;
		/// <summary>
		/// Must hold the byte length of the data behind lpData; the marshaller does not set it.
		/// </summary>
		public uint cbData;
		/// <summary>
		/// This attribute makes lpData marshal as an ANSI string pointer regardless of the struct's
		/// CharSet.Auto.
		/// </summary>
		[MarshalAs(UnmanagedType.LPStr)]
		public string lpData;
	}
}
