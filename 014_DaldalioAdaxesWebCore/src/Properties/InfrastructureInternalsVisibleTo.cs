using System.Runtime.CompilerServices;

// The web programs' infrastructure (013) uses this assembly's internal resource class (Resources.Strings).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.Infrastructure")]

// The REST web app (015) fills this assembly's internal restrictor operations and list view column groups.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.App")]
