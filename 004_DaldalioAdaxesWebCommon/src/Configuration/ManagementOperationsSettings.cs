/*
 * Holds two lists for the management UI: ordinary operations and custom command operations. Each
 * list is exposed as a read-only collection built once in the constructor. Neither property has a
 * setter, so callers cannot add to or remove from the lists through this type.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[Serializable]
	public class ManagementOperationsSettings
	{
		private ReadOnlyCollection<OperationConfiguration> operations;
		private ReadOnlyCollection<CustomCommandOperationConfiguration> customCommandOperations;

		public ManagementOperationsSettings( OperationConfiguration[] operations, CustomCommandOperationConfiguration[] customCommandOperations )
		{
			// A null argument for either list is replaced by an empty array, so both properties
			// return an empty collection rather than null.
			this.operations = new ReadOnlyCollection<OperationConfiguration>( operations ?? new OperationConfiguration[0] );
			this.customCommandOperations = new ReadOnlyCollection<CustomCommandOperationConfiguration>( customCommandOperations ?? new CustomCommandOperationConfiguration[0] );
		}

		public ReadOnlyCollection<OperationConfiguration> Operations
		{
			get
			{
				return this.operations;
			}
		}

		public ReadOnlyCollection<CustomCommandOperationConfiguration> CustomCommandOperations
		{
			get
			{
				return this.customCommandOperations;
			}
		}
	}
}
