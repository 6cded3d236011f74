/*
 * Powers a barcode reader on, sets key-event output with an Enter terminator and angle-bracket
 * prefix and suffix, prints those settings, then scans until a scan fails, and powers off. The
 * notify handler prints each event and sets the flag that ends the loop.
 */
using System;
using ZBCRLIB;

class Program
{
	static void Main()
	{
		BarcodeReader reader = new BarcodeReader();
		bool failed = false;
		reader.NotifyEventHandler += delegate(object sender, NotifyEventArgs e)
		{
			NotifyEventType notifyEvent = e.NotifyEvent;
			if(notifyEvent == NotifyEventType.RECEIVE_BARCODE)
				Console.WriteLine(notifyEvent + " " + e.BarcodeData);
			else
				Console.WriteLine(notifyEvent);
			if(notifyEvent == NotifyEventType.SCAN_FAILED)
				failed = true;
		};
		reader.EnablePower = true;
		reader.OutputMode = OutputModeType.KEYEVENT;
		reader.TerminalChar = TermCharType.ENTER;
		reader.Prefix = "<";
		reader.Suffix = ">";
		Console.WriteLine("OutputMode: " + reader.OutputMode);
		Console.WriteLine("TerminalChar: " + reader.TerminalChar);
		Console.WriteLine("Prefix: " + reader.Prefix);
		Console.WriteLine("Suffix: " + reader.Suffix);
		// Each pass is one StartScan/StopScan pair; the loop stops once the handler has seen
		// SCAN_FAILED or StartScan returns false.
		while(!failed && reader.StartScan())
			reader.StopScan();
		reader.EnablePower = false;
	}
}
