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
	}
}
