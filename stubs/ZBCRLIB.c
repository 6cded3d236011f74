/* Stand-in for the reader's driver ZBCRLIB.DLL: scans take the lines of barcodes.txt in the working directory, one a scan. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define MAX_PATH 260
#define MAX_BARCODE 1024
#define WM_BCR_NOTIFY 0x80B4

enum { START_SCAN = 0xBC01, STOP_SCAN, RECEIVE_BARCODE, SCAN_FAILED };

static int power, notifyEvent = 0xBC00;
static uint8_t outputMode, termChar;
static uint16_t prefix[MAX_PATH], suffix[MAX_PATH], barcode[MAX_BARCODE];
static long nextLine;
static char windowText[MAX_PATH];
static void (*windowProc)(int);

/* Called by the MessageWindow stand-in when a window's Text is set. */
void StubRegisterWindow(const char *text, void (*wndProc)(int))
{
	snprintf(windowText, sizeof windowText, "%s", text);
	windowProc = wndProc;
}

static void Notify(int event)
{
	notifyEvent = event;
	if (windowProc && strcmp(windowText, "BCRNotifyWnd") == 0)
		windowProc(WM_BCR_NOTIFY);
}

static void Copy(uint16_t *to, const uint16_t *from, int size)
{
	int i;
	for (i = 0; i < size - 1 && from[i]; i++)
		to[i] = from[i];
	to[i] = 0;
}

int ZBCRGetPowerState(int *enablePower) { *enablePower = power; return 1; }
int ZBCRSetPower(int enablePower) { power = enablePower; return 1; }
int ZBCRGetOutputMode(uint8_t *mode) { *mode = outputMode; return 1; }
int ZBCRSetOutputMode(uint8_t mode) { outputMode = mode; return 1; }
int ZBCRGetTerminalChar(uint8_t *c) { *c = termChar; return 1; }
int ZBCRSetTerminalChar(uint8_t c) { termChar = c; return 1; }
int ZBCRGetPrefix(uint16_t *s) { Copy(s, prefix, MAX_PATH); return 1; }
int ZBCRSetPrefix(const uint16_t *s) { Copy(prefix, s, MAX_PATH); return 1; }
int ZBCRGetSuffix(uint16_t *s) { Copy(s, suffix, MAX_PATH); return 1; }
int ZBCRSetSuffix(const uint16_t *s) { Copy(suffix, s, MAX_PATH); return 1; }
int ZBCRGetLastBarcode(uint16_t *s) { Copy(s, barcode, MAX_BARCODE); return 1; }
int ZBCRGetLastNotifyEvent(int *event) { *event = notifyEvent; return 1; }

int ZBCRStartScan(void)
{
	char line[MAX_BARCODE];
	FILE *f;
	int i, found = 0;
	if (!power)
		return 0;
	Notify(START_SCAN);
	f = fopen("barcodes.txt", "r");
	if (f && fseek(f, nextLine, SEEK_SET) == 0 && fgets(line, sizeof line, f))
	{
		found = 1;
		nextLine = ftell(f);
		for (i = 0; line[i] && line[i] != '\r' && line[i] != '\n'; i++)
			barcode[i] = (unsigned char)line[i];
		barcode[i] = 0;
	}
	if (f)
		fclose(f);
	if (!found)
		nextLine = 0;
	Notify(found ? RECEIVE_BARCODE : SCAN_FAILED);
	return 1;
}

int ZBCRStopScan(void)
{
	if (!power)
		return 0;
	Notify(STOP_SCAN);
	return 1;
}
