using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Operations;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIManagementOperationsSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to management operations behavior settings written in XML format.
	/// </summary>
	/// 
	/// <remarks>
	/// NOTE: <see cref="AdmWebUIManagementOperationsSettings"/> is an XML
	/// serializable class. The order of the fields or properties declaration determines the order of the
	/// corresponding items in an XML schema of the <see cref="AdmWebUIManagementOperationsSettings"/> class
	/// instances. If you refine the class declaration by inserting, removing or changing order of the fields
	/// or properties, please also check the XML schema file in 'ManagementInterface\WebUI\Resources'
	/// directory and update it according to the new changes.
	/// </remarks>
	/// ------------------------------------------------------------------------
	[XmlRoot("managementOperationsSettings", Namespace = AdaxesXml.NamespaceUri)]
	public partial class AdmWebUIManagementOperationsSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIManagementOperationsSettings
	{
		#region Members

		/// <summary>
		/// Starts non-null so lookups and child enumeration work even when the XML has no
		/// operations element; the serializer setter keeps it non-null.
		/// </summary>
		private AdmWebUIOperationsHolder operations = new AdmWebUIOperationsHolder();
		/// <summary>
		/// Starts non-null for the same reason; CustomCommandOperations hands out this instance,
		/// not a copy, so callers edit the stored collection.
		/// </summary>
		private AdmWebUICustomCommandOperationCollection customCommandOperations = new AdmWebUICustomCommandOperationCollection();

		#endregion

		#region Properties

		/// ====================================================================
		/// <summary>
		/// Gets a collection of custom command operations for single and multiple object selection.
		/// </summary>
		/// <value>
		/// The collection of single and multiple selection custom command operations.
		/// </value>
		///
		/// <seealso cref="T:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.IAdmWebUICustomCommandOperationCollection"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUIManagementOperationsSettings.GetOperation(ADM_WEBUI_OPERATION_TYPE_ENUM)"/>
		/// ====================================================================
		[XmlIgnore]
		public IAdmWebUICustomCommandOperationCollection CustomCommandOperations
		{
			get
			{
				return customCommandOperations;
			}
		}

		#endregion

		#region Implementation of IAdmWebUIManagementOperationsSettings

		public IAdmWebUIOperation GetOperation(ADM_WEBUI_OPERATION_TYPE_ENUM operationTypeArg)
		{
			AdmWebUIOperation operation;
			// An operation type missing from the map is not an error: callers get null and must
			// check for it rather than expect an exception.
			if (!operations.OperationsMap.TryGetValue(operationTypeArg, out operation))
			{
				return null;
			}

			return operation;
		}

		#endregion

		#region Protected

		/// ====================================================================
		/// <inheritdoc cref="AdmWebUIConfigurationSettingsContainer.AddChildContainers"/>
		/// ====================================================================
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			// Base children are added first, then each operation, then the custom command
			// collection; anything walking the list in order sees them in that order.
			base.AddChildContainers(children);

			// Dictionary order is not guaranteed, so the order of operation children within the
			// list should not be relied on.
			foreach (KeyValuePair<ADM_WEBUI_OPERATION_TYPE_ENUM, AdmWebUIOperation> pair in operations.OperationsMap)
			{
				children.Add(pair.Value);
			}

			// The custom command collection is added as one child container, not item by item.
			children.Add(customCommandOperations);
		}

		#endregion
	}

	#endregion

	#region Properties for serialization purpose

	partial class AdmWebUIManagementOperationsSettings
	{
		/// ====================================================================
		/// <summary>
		/// Provides access to an object performs serialization and deserialization
		/// of management operations behavior settings for single selection or
		/// no selection.
		/// </summary>
		/// <value>
		/// An object implementing the IXmlSerializable interface and providing
		/// serialization and deserialization of management operations behavior settings
		/// for single selection or no selection.
		/// </value>
		/// ====================================================================
		[XmlElement("operations", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIOperationsHolder OperationsInternal
		{
			get
			{
				return operations;
			}
			set
			{
				// A null from the serializer or a caller becomes an empty holder, so GetOperation
				// and AddChildContainers never hit a null map.
				operations = (value ?? new AdmWebUIOperationsHolder());
			}
		}

		/// ====================================================================
		/// <summary>
		/// Provides access to an object performs serialization and deserialization
		/// of collection of custom command operations for single and multiple object selection.
		/// </summary>
		/// <value>
		/// An object performs serialization and deserialization of collection of
		/// custom command operations for single and multiple object selection.
		/// </value>
		/// ====================================================================
		[XmlArray("customCommandOperations", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(AdmWebUICustomCommandOperation))]
		public AdmWebUICustomCommandOperationCollection CustomCommandOperationsInternal
		{
			get
			{
				return customCommandOperations;
			}
			set
			{
				// Null is replaced with an empty collection, so the public CustomCommandOperations
				// getter never returns null.
				customCommandOperations = (value ?? new AdmWebUICustomCommandOperationCollection());
			}
		}

	}

	#endregion
}
