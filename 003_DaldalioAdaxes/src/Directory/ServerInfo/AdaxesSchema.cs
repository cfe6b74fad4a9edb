namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Linq;
	using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
	/// Class represents composite Active Directory schema.
	/// This schema contains all schema items (attributes, classes, rules) from base schema items
	/// from its source schemas.
	/// </summary>
	[Serializable]
	internal class AdaxesSchema : CompositeSchema
    {
		#region Fields
        private DateTime masterSchemaModifyTimestamp;
        private DateTime slaveSchemaModifyTimestamp;

        private const string masterSchemaModifyTimestampName = "MasterSchemaModifyTimestamp";
        private const string slaveSchemaModifyTimestampName = "SlaveSchemaModifyTimestamp";
		#endregion

		#region Constructors
		/// <summary>
		/// A constructor.
		/// </summary>
		internal AdaxesSchema()
		{
        }

        /// <summary>
		/// Initializes a new instance of the schema class with serialized data.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data.</param>
		/// <param name="context">The StreamingContext that contains contextual information.</param>
		protected AdaxesSchema(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Field names must match those written in GetObjectData, or deserialization of cached
			// schemas fails.
			masterSchemaModifyTimestamp = info.GetDateTime(masterSchemaModifyTimestampName);
            slaveSchemaModifyTimestamp = info.GetDateTime(slaveSchemaModifyTimestampName);
		}
		#endregion

		#region Properties
		/// <summary>
		/// A date and time master AD schema was modified.
		/// </summary>
		public DateTime MasterSchemaModifyTimestamp
		{
			get { return masterSchemaModifyTimestamp; }
		}

		/// <summary>
		/// A date and time slave AD schema was modified.
		/// </summary>
		public DateTime SlaveSchemaModifyTimestamp
		{
			get { return slaveSchemaModifyTimestamp; }
		}
		#endregion

		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize object.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Base data is written first so the composite hash and inherited state survive a round
			// trip.
			base.GetObjectData(info, context);

			info.AddValue(masterSchemaModifyTimestampName, masterSchemaModifyTimestamp);
            info.AddValue(slaveSchemaModifyTimestampName, slaveSchemaModifyTimestamp);
        }

        #region Initialization

		/// <summary>
		/// Gets an instance of composite schema that consists of one or more
		/// Active Directory schemas.
		/// </summary>
		/// <param name="masterSchema">A schema source containing master AD schema.</param>
		/// <param name="slaveSchema">A schema source containing slave AD schema.</param>
		/// <returns>An instance of AD schema.</returns>
		internal static INtdsSchema GetSchema(INtdsSchema masterSchema, INtdsSchema slaveSchema)
		{
            if (masterSchema == null)
                throw new ArgumentNullException("masterSchema");
            if (slaveSchema == null)
                throw new ArgumentNullException("slaveSchema");

			INtdsSchema[] schemas = new INtdsSchema[] { masterSchema, slaveSchema };

			NtdsContextIdentifier contextId = CreateContextIdentifier(typeof(AdaxesSchema), schemas);

			NtdsSchemaCache cache = new NtdsSchemaCache();
			// The cache key is built from the sorted context identifiers of both sources, so
			// swapping master and slave finds the same cached entry.
			AdaxesSchema schema = (AdaxesSchema)cache.Load(contextId);

			//  Check if the schema is not expired
			if (schema != null && GetModifyTimestampHash(schemas) != schema.ModifyTimestampHash)
			{
				NtdsSchema.LogMessageSchemaIsOutOfDate(contextId, schema.ModifyTimestamp, DateTime.Now);
				// The stale entry is revoked before the rebuilt schema is saved under the same
				// context identifier.
				cache.Revoke(contextId);
				schema = null;
			}
			
			if (schema == null)
			{
				// Reached both on a cache miss and after revoking an out-of-date entry.
				schema = new AdaxesSchema();
				schema.Initialize(masterSchema, slaveSchema);
				cache.Save(schema);
			}

			return schema;
		}

		/// <summary>
		/// Initializes a composite schema based on array of schema objects.
		/// </summary>
		/// <param name="masterSchema">A schema source containing master AD schema.</param>
		/// <param name="slaveSchema">A schema source containing slave AD schema.</param>
		private void Initialize(INtdsSchema masterSchema, INtdsSchema slaveSchema)
		{
			INtdsSchema[] schemas = new INtdsSchema[] { masterSchema, slaveSchema };

			ContextId = CreateContextIdentifier(typeof(AdaxesSchema), schemas);
			DistinguishedName = CreateDistinguishedName(schemas);
			// This is the build time of the composite schema, not a source timestamp; it is what
			// the out-of-date log message reports.
			ModifyTimestamp = DateTime.Now;

			// The source timestamps are kept separately so callers can see which source changed.
			this.masterSchemaModifyTimestamp = masterSchema.ModifyTimestamp;
            this.slaveSchemaModifyTimestamp = slaveSchema.ModifyTimestamp;

			InitializeItems(schemas);
		}
		#endregion

		#region Schema names

		/// <summary>
		/// Names of the attributes of the composite schema.
		/// </summary>
		public static class Attributes
		{
			/// <summary>
			/// Attributes of the service's own schema extension (the "adm-" prefix).
			/// </summary>
			public static class Adm
			{
				public const string AncestorsGuid = "adm-AncestorsGuid";
				public const string BuiltinObjectGuid = "adm-BuiltinObjectGuid";
				public const string ConfigurationSetAdministratorsSid = "adm-ConfigurationSetAdministratorsSid";
				public const string CurrentDateTime = "adm-CurrentDateTime";
				public const string DomainDN = "adm-DomainDN";
				public const string EffectiveBusinessRules = "adm-EffectiveBusinessRules";
				public const string EffectivePropertyPatterns = "adm-EffectivePropertyPatterns";
				public const string EffectiveRoleAssignments = "adm-EffectiveRoleAssignments";
				public const string EffectiveScheduledTasks = "adm-EffectiveScheduledTasks";
				public const string InitiatorDN = "adm-InitiatorDN";
				public const string InitiatorDisplayName = "adm-InitiatorDisplayName";
				public const string InitiatorDomainDN = "adm-InitiatorDomainDN";
				public const string InitiatorEmail = "adm-InitiatorEmail";
				public const string InitiatorFirstName = "adm-InitiatorFirstName";
				public const string InitiatorFullName = "adm-InitiatorFullName";
				public const string InitiatorGuid = "adm-InitiatorGuid";
				public const string InitiatorLastName = "adm-InitiatorLastName";
				public const string InitiatorMobile = "adm-InitiatorMobile";
				public const string InitiatorParentDN = "adm-InitiatorParentDN";
				public const string InitiatorPhone = "adm-InitiatorPhone";
				public const string InitiatorSid = "adm-InitiatorSid";
				public const string InitiatorUserName = "adm-InitiatorUserName";
				public const string ManagedObjectsGuid = "adm-ManagedObjectsGuid";
				public const string MemberOfBusinessUnits = "adm-MemberOfBusinessUnits";
				public const string ParentDN = "adm-ParentDN";
				public const string ParentDisplayName = "adm-ParentDisplayName";
				public const string ParentName = "adm-ParentName";
				public const string ProtectedFromDeletion = "adm-ProtectedFromDeletion";
				public const string RandomInteger = "adm-RandomInteger";
				public const string RandomString = "adm-RandomString";
				public const string SearchAttrOwners = "adm-SearchAttrOwners";
				public const string ServiceAdministratorSid = "adm-ServiceAdministratorSid";
				public const string WebInterfaceUrl = "adm-WebInterfaceUrl";
			}
		}

		/// <summary>
		/// Names of the classes of the composite schema.
		/// </summary>
		public static class Classes
		{
			/// <summary>
			/// Classes of the service's own schema extension (the "adm-" prefix).
			/// </summary>
			public static class Adm
			{
				public const string AzureOrganizationalUnit = "adm-AzureOrganizationalUnit";
				public const string AzureSyncedGroup = "adm-AzureSyncedGroup";
				public const string AzureSyncedUser = "adm-AzureSyncedUser";
			}
		}
		#endregion
	}
}
