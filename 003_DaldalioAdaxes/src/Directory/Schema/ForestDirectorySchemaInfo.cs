/*
 * Read-only holder pairing a schema with the forest name and directory type it belongs to; the
 * constructor stores the values as given without null checks.
 */
namespace Daldalio.Adaxes.Directory.Schema
{
	internal class ForestDirectorySchemaInfo
	{
		public ForestDirectorySchemaInfo(
			IDirectorySchema schema,
			string forestName,
			DirectoryType forestType)
		{
			this.schema = schema;
			this.forestName = forestName;
			this.forestType = forestType;
		}

		public IDirectorySchema Schema
		{
			get
			{
				return this.schema;
			}
		}

		public string ForestName
		{
			get
			{
				return this.forestName;
			}
		}

		public DirectoryType ForestType
		{
			get
			{
				return this.forestType;
			}
		}

		#region Private fields.

		private readonly IDirectorySchema schema;
		private readonly string forestName;
		private readonly DirectoryType forestType;

		#endregion
	}
}
