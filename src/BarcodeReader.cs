/*
 * Wraps a native barcode reader library through P/Invoke. BarcodeReader exposes power, output
 * mode, terminal character, prefix and suffix as properties that call the library on every get or
 * set, plus calls to start and stop a scan. A hidden message window receives the reader's
 * notification message and calls back into BarcodeReader. BarcodeReader then builds a
 * NotifyEventArgs, asks the library for the last event, fetches the barcode text only when a
 * barcode was received, and raises NotifyEventHandler. The only state kept on the managed side is
 * the barcode text copied into each event argument.
 */
using System;
using System.Runtime.InteropServices;

namespace ZBCRLIB
{
	/// <summary>
	/// Values are character codes: 13 carriage return, 32 space, 9 tab, and NONE is zero.
	/// </summary>
	public enum TermCharType : uint
	{
		ENTER = 13,
		SPACE = 32,
		TAB = 9,
		NONE = 0,
	}

	/// <summary>
	/// Values are distinct bits, passed to the library as a single byte by OutputMode.
	/// </summary>
	public enum OutputModeType : uint
	{
		CLIPBOARD = 1,
		KEYEVENT = 2,
		DISABLE = 4,
	}

	public enum NotifyEventType : uint
	{
		NO_EVENT = 0xBC00,
		START_SCAN = 0xBC01,
		STOP_SCAN = 0xBC02,
		RECEIVE_BARCODE = 0xBC03,
		SCAN_FAILED = 0xBC04,
	}

	public class NotifyEventArgs : System.EventArgs
	{
		private const int MAX_BARCODE = 1024;
		private string m_BarcodeData = ""; 

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetLastBarcode(char[] BarcodeData);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetLastNotifyEvent(out int NotifyEvent); 

		public string BarcodeData
		{
			get{return m_BarcodeData;}
		}

		/// <summary>
		/// Each read calls the library again instead of returning a stored value.
		/// </summary>
		public NotifyEventType NotifyEvent
		{
			get{
				int i;
				ZBCRGetLastNotifyEvent(out i);
				return (NotifyEventType)i;
			}
		}

		/// <summary>
		/// Copies the library's last barcode into BarcodeData, or sets it to empty when the library
		/// call returns false. ScanDone calls this only for RECEIVE_BARCODE.
		/// </summary>
		internal void GetBarcodeData()
		{
			char[] Buf = new char[MAX_BARCODE];
			if(ZBCRGetLastBarcode(Buf))
			{
				int i=0;
				// The i < MAX_BARCODE test runs after Buf[i] is read, so it cannot stop the scan at
				// the end of the buffer; the loop relies on the library writing a terminating zero
				// within 1024 chars.
				for(;(Buf[i]!=0)&&(i<MAX_BARCODE); i++);
				m_BarcodeData = new string(Buf, 0, i);
			}
			else m_BarcodeData = "";
		}
	}

	public class BarcodeReader
	{
		private const int MAX_PATH = 260;

		public delegate void BCRNotifyEventHandler( object sender, NotifyEventArgs e );
		public event BarcodeReader.BCRNotifyEventHandler 
			NotifyEventHandler;

		internal delegate void ScanDoneCallback();

		private BarcodeMessageWindow barcodeMsgWnd;

		public BarcodeReader()
		{
			barcodeMsgWnd = new BarcodeMessageWindow(new ScanDoneCallback(ScanDone));
			// The driver sends its notifications to the window with this title.
			barcodeMsgWnd.Text = "BCRNotifyWnd";
		}

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetPowerState(out bool EnablePower);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRSetPower(bool EnablePower);	

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRStartScan();

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRStopScan();	

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetOutputMode(out byte OutputMode);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRSetOutputMode(byte OutputMode);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetTerminalChar(out byte TermChar);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRSetTerminalChar(byte TermChar);	

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetPrefix(char[] Prefix);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRSetPrefix(char[] Prefix);	

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRGetSuffix(char[] Suffix);

		[DllImport ("ZBCRLIB.DLL", SetLastError = true)]
		private static extern bool ZBCRSetSuffix(char[] Suffix);			

		/// <summary>
		/// Each get and set goes straight to the library, and nothing is cached in this object.
		/// </summary>
		public bool EnablePower
		{			
			get	{ 
				bool b;
				ZBCRGetPowerState(out b);
				return b;
			}												
			set	{
				ZBCRSetPower(value); 
			}
		}

		public OutputModeType OutputMode
		{
			get { 
				byte b;
				ZBCRGetOutputMode(out b);
				return (OutputModeType)b;
			}
			set { ZBCRSetOutputMode((byte)value); }
		}

		public TermCharType TerminalChar
		{
			get { 
				byte b;
				ZBCRGetTerminalChar(out b);
				return (TermCharType)b;
			}
			set { ZBCRSetTerminalChar((byte)value); }
		}

		/// <summary>
		/// The getter keeps the chars before the first zero in a MAX_PATH buffer, so a buffer
		/// holding "AB" followed by zeros gives "AB".
		/// </summary>
		public string Prefix
		{
			get { 
				char[] Buf = new char[MAX_PATH];
				ZBCRGetPrefix(Buf);
				int i=0;
				for(;(Buf[i]!=0)&&(i<MAX_PATH); i++);
				return new string(Buf, 0, i);
			}
			set { 
				char[] Buf = new char[MAX_PATH];
				// An empty value sends a zero-filled buffer of MAX_PATH chars; a non-empty value
				// sends its own chars and a terminating zero.
				if(value.Length!=0)
					Buf = (value + "\0").ToCharArray();
				ZBCRSetPrefix(Buf);
			}
		}

		/// <summary>
		/// Works the same way as Prefix, against the suffix calls.
		/// </summary>
		public string Suffix
		{
			get { 
				char[] Buf = new char[MAX_PATH];
				ZBCRGetSuffix(Buf);
				int i=0;
				for(;(Buf[i]!=0)&&(i<MAX_PATH); i++);
				return new string(Buf, 0, i);
			}
			set { 
				char[] Buf = new char[MAX_PATH];
				if(value.Length!=0)
					Buf = (value + "\0").ToCharArray();
				ZBCRSetSuffix(Buf);
			}
		}

		public bool StartScan()
		{					
			return ZBCRStartScan();
		}

		public bool StopScan()
		{					
			return ZBCRStopScan();
		}

		/// <summary>
		/// Copies the event into a local first, so the null test and the call see the same
		/// delegate. When there are no subscribers, nothing is read from the library.
		/// </summary>
		private void ScanDone()
		{
			BCRNotifyEventHandler handler = NotifyEventHandler;
			if(handler != null) 
			{
				NotifyEventArgs e = new NotifyEventArgs();
				// For any other event, handlers get an empty BarcodeData.
				if( e.NotifyEvent == NotifyEventType.RECEIVE_BARCODE ) {
					e.GetBarcodeData();
				}				
				handler(this, e);
				e = null;
				GC.Collect();
			}
		}
	}

	/// <summary>
	/// Hands WM_BCR_NOTIFY to the callback. Every message, including that one, is still passed on
	/// to the base WndProc.
	/// </summary>
	internal sealed class BarcodeMessageWindow: Microsoft.WindowsCE.Forms.MessageWindow
	{
		internal const int WM_APP = 0x8000; // Application message base
		/// <summary>
		/// 0x8000 + 0xB4 gives 0x80B4, the message number that WndProc matches.
		/// </summary>
		internal const int WM_BCR_NOTIFY = WM_APP + 0xB4; // Reader notification message

		private BarcodeReader.ScanDoneCallback callback;

		public BarcodeMessageWindow(BarcodeReader.ScanDoneCallback callback)
		{
			this.callback = callback;
		}

		protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			if (m.Msg == WM_BCR_NOTIFY)
			{
				this.callback();
			}
	
			base.WndProc(ref m);
		}
	}
}
