using System.Runtime.CompilerServices;

// The WebForms pages and controls (007) use this assembly's internal helpers (CommonImages, HtmlUtils,
// QueryStringUtils, FileInfo, FileSender); the assemblies are not signed here.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.UI")]
