using System.Runtime.CompilerServices;

// The WebForms web interface (019) uses internal members of this assembly too (SafeNativeMethods, SAM_OBJECTS).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web")]
