using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Represents a predefined object in Active Directory.
	/// </summary>
	[ComVisible( true )]
	public class AdmPredefinedObject : AdmMarshalByRefObject, IAdmPredefinedObject
	{
		private const string currentXmlVersion			= "1.0";
		private const string xmlAttributeDisplayText	= "displayText";
		private const string xmlAttributePath			= "objectPath";
		private const string xmlAttributeDefault		= "isDefault";

		private string					displayText;
		private AdmObjectReference		objectReference;
		private bool					useByDefault;

		/// <summary>
		/// Gets or sets the text that describes the predefined object
		/// as defined by system administrator.
		/// Used to display this predefined object in user-defined admin box
		/// or menu item default text.
		/// </summary>
		public string DisplayText
		{
			[DebuggerStepThrough]
			get { return displayText; }
			[DebuggerStepThrough]
			set { displayText = value; }
		}

		/// <summary>
		/// Gets or sets a reference to an object in Active Directory.
		/// </summary>
		public IAdmObjectReference ObjectReference
		{
			get { return objectReference; }
			// Any implementation passed in is converted to AdmObjectReference, so the field always
			// holds the concrete type or null.
			set { objectReference = (value == null ? null
				: AdmObjectReference.ToAdmObjectReference( value )); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use this
		/// predefined object by default. This value only determines initial
		/// value for user-defined admin boxes in user-defined admin tools
		/// and initial menu items in menus.
		/// </summary>
		public bool UseByDefault
		{
			[DebuggerStepThrough]
			get	{ return useByDefault; }
			[DebuggerStepThrough]
			set	{ useByDefault = value; } 
		}
		
		/// <summary>
		/// Gets a reference to an object in Active Directory.
		/// </summary>
		protected IAdmObjectReference ObjectReferenceRaw
		{
			[DebuggerStepThrough]
			get	{ return objectReference; }
		}

		#region Xml serialization
		/// <summary>
		/// Reads <see cref="IAdmPredefinedObject"/> xml representation from the
		/// specified reader.
		/// </summary>
		/// <param name="reader"><see cref="XmlReader"/> to read
		/// from</param>
		/// <param name="obj"><see cref="IAdmPredefinedObject"/> to populate
		/// with read data</param>
		/// <param name="businessUnitReference">Defines whether
		/// associated object is a Business Unit</param>
		/// <exception cref="ArgumentNullException">
		/// <para> <c>reader</c> parameter is a null reference</para>
		/// <para> <c>obj</c> parameter is a null reference</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <c>reader</c> node type is not
		/// <see cref="XmlNodeType.Element"/>
		/// </exception>
		internal static void ReadXml(
			XmlReader				reader,
			IAdmPredefinedObject	obj,
			bool					businessUnitReference)
		{
			if( reader == null )
				throw new ArgumentNullException( "reader" );
			if( obj == null )
				throw new ArgumentNullException( "obj" );
			if( reader.NodeType != XmlNodeType.Element )
				throw new ArgumentException( Strings.ErrorCurrentNodeMustBeElement, "reader" );

			// filling obj
			obj.DisplayText = XmlSerializationHelper.ReadStringAttribute(
				reader, xmlAttributeDisplayText, null, true );

			// An absent or empty objectPath attribute leaves ObjectReference null, because
			// DeserializeObjectReference returns null for an empty identifier.
			string xPath = XmlSerializationHelper.ReadStringAttribute(
				reader, xmlAttributePath, null, true );
			obj.ObjectReference = (IAdmObjectReference)DeserializeObjectReference(
				xPath, businessUnitReference );

			obj.UseByDefault = XmlSerializationHelper.ReadBoolAttribute(
				reader, xmlAttributeDefault, null, true );
		}

		/// <summary>
		/// Writes xml representation of the specified
		/// <see cref="IAdmPredefinedObject"/> to the specified writer.
		/// </summary>
		/// <param name="writer">XmlWriter</param>
		/// <param name="obj">IAdmPredefinedObject to serialize to Xml</param>
		/// <param name="businessUnitReference">Defines whether
		/// associated object is a Business Unit</param>
		/// <exception cref="ArgumentNullException">
		/// <para> <c>writer</c> parameter is a null reference</para>
		/// <para> <c>obj</c> parameter is a null reference</para>
		/// </exception>
		internal static void WriteXml(
			XmlWriter				writer,
			IAdmPredefinedObject	obj,
			bool					businessUnitReference )
		{
			if( writer == null )
				throw new ArgumentNullException( "writer" );
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			// storing schema version
			XmlSerializationHelper.WriteVersionAttribute( writer, currentXmlVersion );
			// storing name
			writer.WriteAttributeString( xmlAttributeDisplayText, obj.DisplayText );

			// storing path
			string serialized = SerializeObjectReference( obj, businessUnitReference );
			writer.WriteAttributeString( xmlAttributePath, serialized );

			// storing default
			XmlSerializationHelper.WriteBoolAttribute( writer, xmlAttributeDefault
				, null, obj.UseByDefault );
		}

		#endregion

		/// <summary>
		/// Resolves the value references found in the settings of this object.
		/// </summary>
		/// <param name="contextFactory">Context factory to use.</param>
		/// <param name="warnings">Invalid reference warnings.
		/// Can be <c>null</c> if there are no warnings.</param>
		/// <returns>New object with all value references resolved.</returns>
		internal IAdmPredefinedObject ResolveValueReferences(
			IResolveValueReferenceContextFactory	contextFactory, out string[] warnings)
		{
			warnings = null;
			// The result starts from MemberwiseClone(false). If the factory cannot resolve
			// references, the result is returned as is and warnings stays null.
			AdmPredefinedObject result = (AdmPredefinedObject)MemberwiseClone(false);
			// Avoiding further calculations when the context factory cannot resolve value references
			if ( !contextFactory.CanResolveValueReferences() )
				return result;

			List<string> warningList = new List<string>();
			// The context is created lazily, at most once, and is shared by the display text step
			// and the DN template step.
			ResolveValueReferenceContext context = null;

			if( !string.IsNullOrEmpty( DisplayText ) &&
				ValueReferenceExpression.ContainsValueReferencesDelimiter( DisplayText ) )
			{
				context = contextFactory.CreateContext();

				ValueReferencesHelper helper = new ValueReferencesHelper(
					Strings.ErrorInvalidReferenceInScopeBaseObjectTextTemplate,
					Strings.ErrorInvalidReferencesInScopeBaseObjectTextTemplate, null );
				result.DisplayText = helper.ResolveValueReference( this.DisplayText, context );
				if( helper.Warnings.Length > 0 )
					warningList.AddRange( helper.Warnings );
				// If resolution yields empty text, the unresolved template is kept so the item
				// still has a label.
				if( string.IsNullOrEmpty( result.DisplayText ) )
					result.DisplayText = this.DisplayText;
			}

			if( this.ObjectReferenceRaw != null )
			{
				// The result gets a new AdmObjectReference instance, so the ObjectDN assignment
				// below changes that instance and not objectReference.
				result.ObjectReference = new AdmObjectReference( this.ObjectReferenceRaw );

				if( !string.IsNullOrEmpty( result.ObjectReference.Template ) )
				{
					string	templateDN = result.ObjectReference.Template;

					if( ValueReferenceExpression.ContainsValueReferencesDelimiter( templateDN ) )
					{
						if( context == null )
							context = contextFactory.CreateContext();

						ValueReferencesHelper helper = new ValueReferencesHelper(
							Strings.ErrorInvalidReferenceInReportScopeBaseDnTemplate,
							Strings.ErrorInvalidReferencesInReportScopeBaseDnTemplate, null );
						templateDN = helper.ResolveValueReference( result.ObjectReference.Template, context );
						if( helper.Warnings.Length > 0 )
							warningList.AddRange( helper.Warnings );
					}

					// A template that resolves to empty text replaces the whole reference with an
					// empty one. A DN that fails to parse leaves ObjectDN unchanged and adds the
					// parser message as a warning.
					if( String.IsNullOrEmpty( templateDN ) )
					{
						result.ObjectReference = new AdmObjectReference();
					}
					else
					{
						try
						{
							// Parsing through DN checks the resolved text and stores it in the
							// string form that DN produces.
							DN dn = new DN( templateDN );
							result.ObjectReference.ObjectDN = dn.ToString();
						}
						catch( InvalidDNException e )
						{
							warningList.Add( e.Message );
						}
					}
				}
			}

			if( warningList.Count > 0 )
				warnings = warningList.ToArray();

			return result;
		}

		/// <summary>
		/// A null factory, or a null or empty array, returns src itself. Entries that are not
		/// AdmPredefinedObject come back as null. warnings must be non-null whenever any entry
		/// produces warnings.
		/// </summary>
		internal static IAdmPredefinedObject[] ResolveValueReferences(
			IAdmPredefinedObject[]					src,
			IResolveValueReferenceContextFactory	contextFactory,
			List<string>							warnings )
		{
			if ( contextFactory == null )
				return src;

			if( src == null || src.Length == 0 )
				return src;

			IAdmPredefinedObject[] result = new IAdmPredefinedObject[src.Length];

			for( int i = 0; i < src.Length; i++ )
			{
				AdmPredefinedObject po = src[i] as AdmPredefinedObject;
				IAdmPredefinedObject resolvedPO = null;
				
				if( po != null )
				{
					string[]	poWarnings;
					resolvedPO = po.ResolveValueReferences( contextFactory, out poWarnings );

					if( poWarnings != null && poWarnings.Length > 0 )
						warnings.AddRange( poWarnings );
				}

				result[i] = resolvedPO;
			}

			return result;
		}

		private static string SerializeObjectReference(
			IAdmPredefinedObject	obj,
			bool					businessUnitReference )
		{
			if ( obj == null || obj.ObjectReference == null )
				return string.Empty;

			AdmObjectReference reference = AdmObjectReference.ToAdmObjectReference( obj.ObjectReference );
			// A business unit reference stored by GUID is written as the unit's adm-ObjectID when
			// the unit is found under the BusinessUnits container. Otherwise the reference is
			// serialized as given.
			if ( businessUnitReference && !string.IsNullOrEmpty( reference.ObjectGuid ) )
			{
				AdsPath containerPath = BackendInfo.GetContainerPath( "BusinessUnits" );
				AdmObjectReferenceResolver.Instance.ResolveObjectReferences(
					containerPath, new AdmObjectReference[] { reference } );
				if ( reference.SearchResult != null )
				{
					Guid guid = Guid.Empty;
					if ( reference.SearchResult.ContainsProperty( "adm-ObjectID" ) )
					{
						object objectIdValue = reference.SearchResult.Properties
							["adm-ObjectID"].Value;
						// The property value must be a 16-byte array, or the Guid constructor
						// throws.
						guid = new Guid( (byte[])objectIdValue );
					}
					else
					{
						AdsPath path = AdmObjectReference.ToAdsPath( reference );
						IAdmObject boundObject = null;
						try
						{
							boundObject = AdmObjectBinder.BindToObject( path, null, false, null );
						}
						catch ( System.Runtime.InteropServices.COMException e )
						{
							// A missing object is tolerated and leaves guid empty. Any other COM
							// error propagates.
							if ( e.HResult != ComHresult.FromWin32(
								Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ) )
							{
								throw;
							}
						}
						// The object GUID is used only if the bound object is a business unit.
						if ( boundObject is Daldalio.Adaxes.Interop.Adsi.BusinessUnits.IAdmBusinessUnit )
							guid = boundObject.ObjectInfo.ObjectGuid;
					}

					if ( guid != Guid.Empty )
					{
						AdmObjectReference buReference = new AdmObjectReference();
						// The "B" format writes the GUID in braces with hyphens, 38 characters in
						// all.
						buReference.ObjectGuid = guid.ToString( "B" );
						return buReference.Serialize();
					}
				}
			}

			return reference.Serialize();
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "e")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "e")]
		private static AdmObjectReference DeserializeObjectReference(
			string objectIdentifier,
			bool businessUnitReference )
		{
			if ( string.IsNullOrEmpty( objectIdentifier ) )
				return null;

			AdmObjectReference reference = new AdmObjectReference( objectIdentifier  );
			// This reverses SerializeObjectReference. The stored ID is looked up as a unit ID, and
			// if the unit is found, the reference is rebuilt from its current objectGuid. If the
			// unit is not found, the stored reference is kept.
			if ( businessUnitReference && !string.IsNullOrEmpty( reference.ObjectGuid ) )
			{
				AdmSearchResult sr = null;
				try
				{
					sr = Daldalio.Adaxes.BusinessUnits.BusinessUnitQueries.FindUnitById(
						reference.ObjectGuid );
				}
				catch ( System.Runtime.InteropServices.COMException e )
				{
					if ( e.HResult != ComHresult.FromWin32(
						Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT ) )
					{
						throw;
					}
				}
				if ( sr != null && sr.ContainsProperty( "objectGuid" ) )
				{
					object storedGuid = sr.Properties["objectGuid"].Value;
					Guid currentGuid = new Guid( (byte[])storedGuid );
					reference = new AdmObjectReference();
					reference.ObjectGuid = currentGuid.ToString( "B" );
				}
			}
			return reference;
		}
	}
}
