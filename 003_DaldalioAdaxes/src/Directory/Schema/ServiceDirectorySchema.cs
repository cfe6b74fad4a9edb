namespace Daldalio.Adaxes.Directory.Schema {
	using Daldalio.Adaxes.Directory;
	using Daldalio.Adaxes.Utils;
	using System;

	/// <summary>
	/// Provides extended version of directory schema that includes AzureAD attributes and object classes.
	/// </summary>
	[Serializable]
	public class ServiceDirectorySchema : DirectorySchema, IServiceDirectorySchema {
		/// <summary>Instance of directory schema that represents AzureAD</summary>
		private IDirectorySchema azureADSchema;

		/// <summary>
		/// The cloud-directory schema is read from the builder once and kept for every later
		/// lookup.
		/// </summary>
		internal ServiceDirectorySchema(ServiceDirectorySchemaBuilder schemaBuilder) : base(schemaBuilder) {
			this.azureADSchema = schemaBuilder.AzureADSchema;
		}

		/// <summary>
		/// Retrieves helper container with all necessary additional schema queries.
		/// </summary>
		/// <param name="forestName">Required forest name.</param>
		/// <returns>Instance of container that provides access to additional schema queries.</returns>
		public IDirectorySchemaQueries GetQueries(string forestName) {
			// Each call returns a new query container for the given forest.
			return new DirectorySchemaQueries(this, forestName);
		}

		/// <summary>
		/// Determines whether specified attribute name or OID is known to AzureAD directory schema.
		/// </summary>
		/// <param name="nameOrOid">Required attribute name or OID to check in AzureAD.</param>
		/// <returns>true - if specified name or OID represents known AzureAD attribute; otherwise, false</returns>
		public bool IsKnownAzureADAttribute(string nameOrOid) {
			ExceptionHelper.ThrowIfNullOrEmpty(nameOrOid, "nameOrOid");
			// The check depends only on whether the lookup returns null; a lookup that fails to
			// find a name does not throw.
			return this.azureADSchema.TryGetAttributeType(nameOrOid) != null;
		}

		/// <summary>
		/// Determines whether specified object class name or OID is known to AzureAD directory schema.
		/// </summary>
		/// <param name="nameOrOid">Required class name or OID to check in AzureAD.</param>
		/// <returns>true - if specified name or OID represents known AzureAD class; otherwise, false</returns>
		public bool IsKnownAzureADObjectClass(string nameOrOid) {
			ExceptionHelper.ThrowIfNullOrEmpty(nameOrOid, "nameOrOid");

			// The room and equipment mailbox classes count as known even when the cloud-directory
			// schema does not list them. Both names and OIDs match without regard to case.
			return (this.azureADSchema.TryGetObjectClass(nameOrOid) != null) ||
				StringComparer.OrdinalIgnoreCase.Equals(nameOrOid, "adm-RoomMailbox") ||
				StringComparer.OrdinalIgnoreCase.Equals(nameOrOid, "1.3.6.1.4.1.15741.2.4.1") ||
				StringComparer.OrdinalIgnoreCase.Equals(nameOrOid, "adm-EquipmentMailbox") ||
				StringComparer.OrdinalIgnoreCase.Equals(nameOrOid, "1.3.6.1.4.1.15741.2.4.2");
		}
	}

} // end namespace
