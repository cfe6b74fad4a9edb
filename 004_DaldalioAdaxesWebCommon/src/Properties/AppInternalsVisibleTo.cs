using System.Runtime.CompilerServices;

// The REST web app (015) uses this assembly's internal resource class (Resources.Strings).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.App")]
