/*
 * Checks that power and output settings read back as written, and that each scan raises
 * START_SCAN, then either RECEIVE_BARCODE with the next line of barcodes.txt or SCAN_FAILED once
 * the lines run out, then STOP_SCAN.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZBCRLIB;

// One class: the tests share the one driver and must not run in parallel.
public class BarcodeReaderTests
{
	[Fact]
	public void PowerReadsBackAsSet()
	{
		BarcodeReader reader = new BarcodeReader();
		reader.EnablePower = true;
		Assert.True(reader.EnablePower);
		reader.EnablePower = false;
		Assert.False(reader.EnablePower);
	}

	[Fact]
	public void OutputSettingsReadBackAndEmptyPrefixClears()
	{
		BarcodeReader reader = new BarcodeReader();
		reader.OutputMode = OutputModeType.CLIPBOARD;
		reader.TerminalChar = TermCharType.TAB;
		reader.Prefix = "AB";
		reader.Suffix = "xyz";
		Assert.Equal(OutputModeType.CLIPBOARD, reader.OutputMode);
		Assert.Equal(TermCharType.TAB, reader.TerminalChar);
		Assert.Equal("AB", reader.Prefix);
		Assert.Equal("xyz", reader.Suffix);
		// An empty prefix is expected to replace "AB" rather than be ignored.
		reader.Prefix = "";
		Assert.Equal("", reader.Prefix);
	}

	[Fact]
	public void ScansRaiseEventsWithBarcodes()
	{
		// Two barcodes for three scans, so the third scan is expected to fail.
		File.WriteAllText("barcodes.txt", "4006381333931\n9780201633610\n");
		BarcodeReader reader = new BarcodeReader();
		List<string> events = new List<string>();
		reader.NotifyEventHandler += delegate(object sender, NotifyEventArgs e)
		{
			// Events without a barcode still add a trailing space whether BarcodeData is empty or
			// null, as in "STOP_SCAN ".
			events.Add(e.NotifyEvent + " " + e.BarcodeData);
		};
		reader.EnablePower = true;
		for(int i = 0; i < 3; i++)
		{
			Assert.True(reader.StartScan());
			Assert.True(reader.StopScan());
		}
		Assert.Equal(new string[] {
			"START_SCAN ", "RECEIVE_BARCODE 4006381333931", "STOP_SCAN ",
			"START_SCAN ", "RECEIVE_BARCODE 9780201633610", "STOP_SCAN ",
			"START_SCAN ", "SCAN_FAILED ", "STOP_SCAN " }, events);
	}
}
