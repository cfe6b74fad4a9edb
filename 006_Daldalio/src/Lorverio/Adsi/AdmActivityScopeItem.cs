using System;
using Daldalio.Lorverio.Interop;
using Daldalio.Lorverio.Interop.Adsi;

namespace Daldalio.Lorverio.Adsi
{
	/// <summary>
	/// Represents item of an activity scope for a delegation right.
	/// </summary>
	public  class  AdmActivityScopeItem :  AdmContainer,  IAdmActivityScopeItem2
	{



		#region Construction, destruction

		/// <summary>
		/// Preinitializes static fields.
		/// </summary>
		static AdmActivityScopeItem()
		{
			// Type info is shared by all instances and links the object to its pipelined
			// counterpart type.
			objectTypeInfo = new AdmObjectTypeInfo(
				typeof( AdmActivityScopeItemPipelined ),
				typeof( IAdmActivityScopeItem ) );
		}


		/// <summary>
		/// Initializes a new instance of the AdmActivityScopeItem class.
		/// </summary>
		public AdmActivityScopeItem()
		{
		}


		/// <summary>
		/// Initializes a new instance of the AdmActivityScopeItem class with specific object info and search result.
		/// </summary>
		/// <param name="objectInfo">Object info.</param>
		/// <param name="entry">Search result.</param>
		public AdmActivityScopeItem( AdmObjectInfo objectInfo, AdmSearchResult entry ) :
			base( objectInfo, entry )
		{
		}
		#endregion



		#region Overridden members

		/// <summary>
		/// Gets an object type info for the current object.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}
		#endregion



		#region IAdmActivityScopeItem interface members support

		/// <summary>
		/// Gets or sets the object the inheritance scope starts from.
		/// </summary>
		public IAdmTop BaseObject
		{
			// The base object is stored as a GUID and domain pair rather than a DN, so it can
			// still be found after the object is moved or renamed.
			get { return AdsiHelper.GetObjectByGuidAndDomainAttributes(
				this, "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain" ); }

			set
			{
				AdsiHelper.SetObjectGuidAndDomainAttributes(
					this, value, "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain" );
			}
		}


		/// <summary>
		/// Gets or sets whether this item excludes objects from the scope.
		/// </summary>
		public bool Exclude
		{
			get { return (bool)Get( "adm-ScopeExclude" ); }
			set { Put( "adm-ScopeExclude", value ); }
		}


		/// <summary>
		/// Gets or sets inheritance type for the item.
		/// </summary>
		public ADS_SCOPEENUM Inheritance
		{
			// Stored as an integer attribute; the casts here and in the setter must stay matched
			// to ADS_SCOPEENUM values.
			get { return(ADS_SCOPEENUM)Get( "adm-ScopeInheritance" ); }
			set { Put( "adm-ScopeInheritance", (int)value ); }
		}


		/// <summary>
		/// Gets or sets a type of the scope base object (i.e. domain, OU, user).
		/// </summary>
		public ADM_SCOPEBASEOBJECTTYPE_ENUM Type
		{
			get { return (ADM_SCOPEBASEOBJECTTYPE_ENUM)Get( "adm-ScopeType" ); }
			set { Put( "adm-ScopeType", (int)value ); }
		}


		/// <summary>
		/// Determines if the activity scope item is effective for specified object according to its scope base object, inheritance, and exclude option.
		/// </summary>
		/// <param name="targetObjectArg">The target object.</param>
		/// <returns><b>true</b> if the activity scope item iss effective for the specified object, <b>false</b> otherwise.</returns>
		public bool IsEffectiveFor( IAdmTop targetObjectArg )
		{
			// A null holder type means the check ignores the trustee object type.
			return AdmActivityScopeItemHelper.IsEffectiveFor( this, targetObjectArg, null );
		}


		/// <summary>
		/// Determines if the activity scope item is effective for specified object according to its scope base object, inheritance, and exclude option.
		/// </summary>
		/// <param name="targetObjectArg">The target object.</param>
		/// <param name="holderObjectTypeArg">Type of the trustee object, i.g. ADM_USER.</param>
		/// <returns><b>true</b> if the activity scope item iss effective for the specified object, <b>false</b> otherwise.</returns>
		public bool IsEffectiveForEx( IAdmTop targetObjectArg, string holderObjectTypeArg )
		{
			return AdmActivityScopeItemHelper.IsEffectiveFor( this, targetObjectArg, holderObjectTypeArg );
		}


		/// <summary>
		/// Used only to identify a collection in a detailed description test to overload a method of the base object type.
		/// Has no actual meaning. 
		/// </summary>
		public void PingIAdmActivityScopeItem2()
		{}
		#endregion



		#region Object pipelining methods

		/// <summary>
		/// Creates and returns a pipelined object.
		/// </summary>
		/// <returns>Pipelined object.</returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			// The pipelined wrapper type must match the one registered in the static type info.
			return new AdmActivityScopeItemPipelined( this );
		}
		#endregion



		private static AdmObjectTypeInfo objectTypeInfo;
	}
}
