using System.Runtime.CompilerServices;

// The WebForms pages and controls (007) use internal members of this assembly too (AttributeNames.TimestampAttributes in ValueProcessorFactory).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.UI")]
