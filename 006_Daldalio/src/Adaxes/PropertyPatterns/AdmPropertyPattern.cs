/*
 * Represents a property pattern directory object. Its simple settings are read and written as
 * attributes on the object itself, through AdmPropertyPatternHelper. The helper also builds the
 * pattern's activity scope and item collections on first access, and each instance caches them.
 * When the object is first created, CreateObject supplies a new random adm-ObjectID unless the
 * caller already queued one, then hands off to the base creation. CreatePipelinedObject produces
 * the pipelined counterpart, which the shared type info also names.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	[DirectoryObjectType("adm-PropertyPattern")]
	public class AdmPropertyPattern : AdmContainer, IAdmPropertyPattern
	{
		#region Construction

		/// <summary>
		/// All instances share this one value; it pairs the pipelined class with the interface it
		/// exposes, and ObjectTypeInfo returns it.
		/// </summary>
		static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmPropertyPatternPipelined),
			typeof(IAdmPropertyPattern));

		public AdmPropertyPattern()
		{
		}

		public AdmPropertyPattern(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#endregion

		#region IAdmPropertyPattern Members

		public string PatternName { get { return new Rdn(Name).Value; } }

		public string Description
		{
			get { return AdmPropertyPatternHelper.GetDescription(this); }
			set { AdmPropertyPatternHelper.SetDescription(this, value); }
		}

		public bool Disabled
		{
			get { return AdmPropertyPatternHelper.GetDisabled(this); }
			set { AdmPropertyPatternHelper.SetDisabled(this, value); }
		}

		public string ObjectType
		{
			get { return AdmPropertyPatternHelper.GetObjectType(this); }
			set { AdmPropertyPatternHelper.SetObjectType(this, value); }
		}

		public string AdditionalObjectType
		{
			get { return AdmPropertyPatternHelper.GetAdditionalObjectType(this); }
			set { AdmPropertyPatternHelper.SetAdditionalObjectType(this, value); }
		}

		IAdmCollection activityScopeItems;

		public IAdmCollection ActivityScopeItems
		{
			get
			{
				// Built once on first read and then reused, so every caller works with the same
				// collection instance for this object.
				if (activityScopeItems == null)
					activityScopeItems = AdmPropertyPatternHelper.CreateActivityScopeItems(this);
				return activityScopeItems;
			}
		}

		IAdmCollection items;

		public IAdmCollection Items
		{
			get
			{
				// Same lazy rule as ActivityScopeItems: the first read builds the collection and
				// later reads return that same instance.
				if (items == null)
					items = AdmPropertyPatternHelper.CreateItems(this);
				return items;
			}
		}

		public object FindAffectedObjects()
		{
			// FindAffectedObjectsHelper supplies the search parameters for this pattern, and the
			// search runs under the object's client context; the built searcher is returned
			// untyped as object.
			return DirectorySearcherBuilder.WithParameters(
				FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters(this, true),
				ObjectInfo.ClientContext,
				false)
			.Build();
		}

		#endregion

		#region AdmObject Overrides

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
				throw new ArgumentNullException("writePropertiesContext");

			// A caller-supplied adm-ObjectID is kept; otherwise a new GUID's 16 bytes are queued
			// as an octet string before the base create runs, so the identifier goes out with the
			// first write.
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ObjectID"))
			{
				PropertyModification pm = new PropertyModification("adm-ObjectID",
					ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					new object[] {Guid.NewGuid().ToByteArray()});
				writePropertiesContext.PropertiesToWrite.Add("adm-ObjectID", pm);
			}
			base.CreateObject(writePropertiesContext);
		}

		#endregion

		#region Helpers

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmPropertyPatternPipelined(this);
		}

		#endregion
	}
}
