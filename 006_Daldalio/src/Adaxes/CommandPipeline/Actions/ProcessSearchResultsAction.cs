using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	#region ProcessSearchResultsAction class

	/// <summary>
	/// Represents an action that processes search results.
	/// </summary>
	[ComVisible(true),
	 DirectorySerializable,
	 XmlSchemaProvider("GetSchema")]
	public class ProcessSearchResultsAction : ActionBase, IAdmProcessSearchResultsAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSearchResultsAction"/> class.
		/// </summary>
		public ProcessSearchResultsAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSearchResultsAction"/> class.
		/// </summary>
		public ProcessSearchResultsAction(ClientContext clientContext, bool pipelined)
			: base( clientContext, pipelined )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSearchResultsAction"/> class.
		/// Used for internal testing.
		/// </summary>
		internal ProcessSearchResultsAction(ClientContext clientContext, bool pipelined,
			AdmSearchResultCollection results)
			: base( clientContext, pipelined )
		{
			this.results = results;
		}

		#endregion

		#region IAdmProcessSearchResultsAction members

		/// <summary>
		/// Gets <see cref="IAdmSearchResults"/> object providing access to the search results.
		/// </summary>
		public IAdmSearchResults Results
		{
			// Created lazily so serialization and reading always have a collection to work with,
			// even after the parameterless constructor.
			get
			{
				if ( results == null )
				{
					results = new AdmSearchResultCollection();
				}

				return results;
			}
		}

		#endregion

		#region IPipedAction Members

		/// <inheritdoc />
		public override bool IsOperationOfType( IAdmTop targetObjectArg, string typeArg )
		{
			return string.Compare( operationType, typeArg,
				StringComparison.OrdinalIgnoreCase ) == 0;
		}

		#endregion

		#region AdmAction members

		/// <inheritdoc />
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <inheritdoc />
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		#endregion

		#region IXmlSerializable Members

		/// <inheritdoc />
		public override void WriteXml( XmlWriter writer )
		{
			if ( writer == null )
			{
				throw new ArgumentNullException( "writer" );
			}

			base.WriteXml( writer );

			// Results are always wrapped in this element, even when the collection is empty.
			writer.WriteStartElement( tagSearchResults, XmlSerializationHelper.AdaxesNamespace );
			// results may not be null at this point, because WriteXml method is called only
			// from the SerializeObject< T >, which requires non null serializable object.
			( (IXmlSerializable)Results ).WriteXml( writer );
			writer.WriteEndElement();
		}

		/// <inheritdoc />
		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if ( schemas == null )
			{
				throw new ArgumentNullException( "schemas" );
			}

			// Add common Adaxes types into the specified schemas collection.
			schemas.Add( XmlSerializationHelper.AdaxesCoreSchema );

			return xsdTypeQualifiedName;
		}

		#endregion

		#region ParsableGroup members

		/// <inheritdoc />
		protected override void ReadXmlPrepare( out object state )
		{
			base.ReadXmlPrepare( out state );
			// Results are cleared before reading so elements from an earlier read are not merged
			// with the new ones.
			Results.Clear();
		}

		/// <inheritdoc />
		protected override bool ReadXmlSubElement( XmlReader reader, object state )
		{
			if ( base.ReadXmlSubElement( reader, state ) )
			{
				return true;
			}

			if ( reader.IsStartElement( tagSearchResults, XmlSerializationHelper.AdaxesNamespace ) )
			{
				( (IXmlSerializable)Results ).ReadXml( reader );
				return true;
			}

			return false;
		}

		#endregion

		#region BaseAction overridable members implementation

		/// <inheritdoc />
		protected override void BuildOperationTypes( IAdmTop targetObject,
			IList<string> operationTypes )
		{
			if ( operationTypes == null )
			{
				throw new ArgumentNullException( "operationTypes" );
			}

			// Only this action's operation name is added; there is no base list to extend.
			operationTypes.Add( operationType );
		}

		/// <inheritdoc />
		protected override object ExecuteAction( IAdmTop targetObject )
		{
			// Not needed.
			return null;
		}

		/// <inheritdoc />
		protected override void BuildOperationDisplayData( BuildDisplayDataContext context )
		{
			ExceptionHelper.ThrowIfNull( context, nameof( context ) );
			context.ResultBuilder.SetPrimaryItem( ActionNameTemplates.ProcessSearchResultsAction );
		}

		#endregion

		#region Private variables

		[DirectorySerializableMember( "adm-SearchResults" )]
		private AdmSearchResultCollection results;

		private const string currentVersion = "1.0";
		private const string tagSearchResults = "searchResults";
		private const string operationType = "process search results";

		private const string xsdType = "ProcessSearchResultsAction";
		private static readonly XmlQualifiedName xsdTypeQualifiedName
			= new XmlQualifiedName( xsdType, XmlSerializationHelper.AdaxesNamespace );

		#endregion
	}

	#endregion

}
