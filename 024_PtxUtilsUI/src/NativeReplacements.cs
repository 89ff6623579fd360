using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// Window-system calls that work on Windows (user32) and on Mono (through its own Windows Forms driver, and
	/// X11 on Linux).
	/// </summary>
	public static class NativeReplacements
	{
		private const int WM_SETFOCUS = 0x0007;
		private const BindingFlags Internal = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		private static readonly Type xplatUIX11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
		private static readonly Type hwndType = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");

		private static bool OnMono => xplatUI != null;

		/// <summary>Handle of the window that has the keyboard focus (zero when none of ours has it).</summary>
		public static IntPtr GetFocus()
		{
			if (!OnMono)
				return WinGetFocus();
			return (IntPtr)xplatUI.GetMethod("GetFocus", Internal, null, Type.EmptyTypes, null).Invoke(null, null);
		}

		public static IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam)
		{
			return SendMessage(hWnd, (int)msg, new IntPtr(wParam), new IntPtr(lParam));
		}

		/// <summary>Tells the control it has got the focus from the window previousFocus.</summary>
		public static void SendSetFocusWindowsMessage(Control control, IntPtr previousFocus)
		{
			SendMessage(control.Handle, WM_SETFOCUS, previousFocus, IntPtr.Zero);
		}

		/// <summary>The X11 display connection Mono uses.</summary>
		public static IntPtr MonoGetDisplayHandle()
		{
			var field = xplatUIX11?.GetField("DisplayHandle", Internal);
			if (field != null)
				return (IntPtr)field.GetValue(null);
			var property = xplatUIX11?.GetProperty("DisplayHandle", Internal);
			return property != null ? (IntPtr)property.GetValue(null, null) : IntPtr.Zero;
		}

		/// <summary>The Windows Forms handle of an X11 window; zero when it is none of ours (e.g. it has closed).</summary>
		public static IntPtr MonoGetHandleFromWindowHandle(IntPtr xWindow)
		{
			var method = hwndType?.GetMethod("GetHandleFromWindow", Internal);
			return method != null ? (IntPtr)method.Invoke(null, new object[] { xWindow }) : IntPtr.Zero;
		}

		/// <summary>The X11 window of a Windows Forms handle.</summary>
		public static IntPtr MonoGetX11Window(IntPtr handle)
		{
			var hwnd = hwndType?.GetMethod("ObjectFromHandle", Internal)?.Invoke(null, new object[] { handle });
			if (hwnd == null)
				return IntPtr.Zero;
			var property = hwndType.GetProperty("WholeWindow", Internal);
			return property != null ? (IntPtr)property.GetValue(hwnd, null) : IntPtr.Zero;
		}

		private static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (!OnMono)
				return WinSendMessage(hWnd, msg, wParam, lParam);
			var msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			var method = xplatUI.GetMethod("SendMessage", Internal, null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
			return (IntPtr)method.Invoke(null, new[] { hWnd, Enum.ToObject(msgType, msg), wParam, lParam });
		}

		[DllImport("user32.dll", EntryPoint = "GetFocus")]
		private static extern IntPtr WinGetFocus();

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr WinSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
