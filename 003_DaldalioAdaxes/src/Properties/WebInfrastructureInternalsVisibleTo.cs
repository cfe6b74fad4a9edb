using System.Runtime.CompilerServices;

// The web programs' infrastructure (013) uses internal members of this assembly too (TimerFactory, SafeNativeMethods).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.Infrastructure")]
