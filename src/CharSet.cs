using System.Runtime.InteropServices;

// The driver's chars are UTF-16, as the Compact Framework marshals them.
[module: DefaultCharSet(CharSet.Unicode)]
