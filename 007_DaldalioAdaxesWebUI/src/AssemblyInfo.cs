using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly : AssemblyTitle("Daldalio.Adaxes.Web.UI")]
[assembly : AssemblyDescription("")]
[assembly : ComVisible(false)]
[assembly : AssemblyVersion("1.0.4704.0")]
[assembly : CLSCompliant(true)]
