using System;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	/// <summary>
	/// Directory object for a single scope item; the base object is stored as a GUID plus domain
	/// attribute pair.
	/// </summary>
	[DirectoryObjectType("adm-ActivityScopeItem")]
	public class AdmActivityScopeItem : AdmContainer, IAdmActivityScopeItem2, IAdmActivityScopeItem
	{
		private static readonly AdmObjectTypeInfo objectTypeInfo 
			= new AdmObjectTypeInfo(typeof(AdmActivityScopeItemPipelined), typeof(IAdmActivityScopeItem));

		/// <summary> Initializes a new instance of the AdmActivityScopeItem class (non-pipelined constructor) </summary>
		public AdmActivityScopeItem() : base()
		{
		}

		/// <summary> Initializes a new instance of the AdmActivityScopeItem class (non-pipelined constructor) </summary>
		public AdmActivityScopeItem(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		/// <summary>
		/// Gets an AdmObjectTypeInfo object containing the information about the corresponding 
		/// pipelined and object IAdm* interface types.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}

		#region IAdmActivityScopeItem Members

		/// <summary>Activity scope item base object.</summary>
		public IAdmTop BaseObject
		{
			get
			{
				return AdsiHelper.GetObjectByGuidAndDomainAttributes(
					this, "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain");
			}
			set
			{
				AdsiHelper.SetObjectGuidAndDomainAttributes(
					this,
					value,
					"adm-ScopeBaseObjectGuid",
					"adm-ScopeBaseObjectDomain");
			}
		}


		/// <summary>Exclude.</summary>
		public bool Exclude
		{
			get
			{
				// The casts assume the attributes are set; an unset value fails here.
				return (bool)Get("adm-ScopeExclude");
			}
			set
			{
				Put("adm-ScopeExclude", value);
			}
		}


		/// <summary>Inheritance.</summary>
		public ADS_SCOPEENUM Inheritance
		{
			get
			{
				return (ADS_SCOPEENUM)Get("adm-ScopeInheritance");
			}
			set
			{
				Put("adm-ScopeInheritance", (int)value);
			}
		}


		/// <summary>Type.</summary>
		public ADM_SCOPEBASEOBJECTTYPE_ENUM Type
		{
			get
			{
				return (ADM_SCOPEBASEOBJECTTYPE_ENUM)Get("adm-ScopeType");
			}
			set
			{
				Put("adm-ScopeType", (int)value);
			}
		}

		/// <summary>
		/// Check a target object for if it's located within scope that this item forms.
		/// </summary>
		/// <param name="targetObjectArg">
		/// The target object to check for if it's located within scope that this item forms.
		/// </param>
		/// <returns>A value of true if the target object is located within scope; otherwise false.</returns>
		public bool IsEffectiveFor(IAdmTop targetObjectArg)
		{
			return AdmActivityScopeItemHelper.IsEffectiveFor(
					this,
					targetObjectArg,
					null);
		}

		/// <summary>
		/// Check a target object for if it's located within scope that this item forms.
		/// </summary>
		/// <param name="targetObjectArg">
		/// The target object to check for if it's located within scope that this item forms.
		/// </param>
		/// <param name="holderObjectTypeArg">
		/// A type of the holding object that points to this item
		/// (either an activity scope or an approver recipient).
		/// </param>
		/// <returns>A value of true if the target object is located within scope; otherwise false.</returns>
		public bool IsEffectiveForEx(IAdmTop targetObjectArg, string holderObjectTypeArg)
		{
			return AdmActivityScopeItemHelper.IsEffectiveFor(
					this,
					targetObjectArg,
					holderObjectTypeArg);
		}

		#endregion

		#region IAdmActivityScopeItem2 Members

		/// <summary>
		/// Intentionally empty; it only exists to implement IAdmActivityScopeItem2.
		/// </summary>
		public void PingIAdmActivityScopeItem2()
		{
		}

		#endregion

		/// <summary>
		/// Reroute pipeline requests to the AdmObjectPipelined class
		/// </summary>
		/// <returns>A newly created AdmObjectPipelined from this object</returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmActivityScopeItemPipelined(this);
		}
	}
}
