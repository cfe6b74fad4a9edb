using System.Runtime.CompilerServices;

// The web programs' infrastructure (013) uses this assembly's internal resource class (Resources.Strings).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.Infrastructure")]
