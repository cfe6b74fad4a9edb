/*
 * Virtual export field names: name, parent and domain.
 */
namespace Daldalio.Adaxes.Web.Export
{
	public static class ExportVirtualFields
	{
		public const string Name = "name";
		public const string Parent = "parent";
		public const string Domain = "domain";
	}
}
