/*
 * Wraps the object type configurations for management forms and views in a read-only collection,
 * and lets a caller freeze every entry through MakeReadOnly.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[Serializable]
	public class ManagementFormsViewsSettings
	{
		private ReadOnlyCollection<ObjectTypeConfiguration> objectTypes;

		public ManagementFormsViewsSettings( ObjectTypeConfiguration[] objectTypes )
		{
		    // A null array becomes an empty collection, so ObjectTypes never returns null.
		    this.objectTypes = new ReadOnlyCollection<ObjectTypeConfiguration>( objectTypes ?? new ObjectTypeConfiguration[0] );
		}

		public ReadOnlyCollection<ObjectTypeConfiguration> ObjectTypes
		{
			get
			{
				return this.objectTypes;
			}
		}

		/// <summary>
		/// Only forwards the call to each entry; this object keeps no read-only flag of its own.
		/// </summary>
		public void MakeReadOnly()
		{
			foreach ( var type in this.objectTypes )
			{
				type.MakeReadOnly();
			}
		}
	}
}
