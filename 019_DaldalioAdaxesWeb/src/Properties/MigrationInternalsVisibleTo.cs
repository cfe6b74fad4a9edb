using System.Runtime.CompilerServices;

// The migration tool (020) reads legacy settings with this assembly's internal resource classes
// (ExchangePropertiesNames in its WinPropTree); the assemblies are not signed here.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.Migration")]
