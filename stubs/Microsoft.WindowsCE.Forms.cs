// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms: a MessageWindow whose title and WndProc are handed to the ZBCRLIB.DLL stand-in.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		private int msg;

		internal Message(int msg)
		{
			this.msg = msg;
		}

		public int Msg
		{
			get { return msg; }
		}
	}

	public class MessageWindow
	{
		private delegate void WndProcCallback(int Msg);

		[DllImport ("ZBCRLIB.DLL")]
		private static extern void StubRegisterWindow(string Text, WndProcCallback WndProc);

		private string text = "";
		private WndProcCallback wndProc;

		public string Text
		{
			get { return text; }
			set {
				text = value;
				wndProc = delegate(int Msg)
				{
					Message m = new Message(Msg);
					WndProc(ref m);
				};
				StubRegisterWindow(text, wndProc);
			}
		}

		protected virtual void WndProc(ref Message m)
		{
		}
	}
}
