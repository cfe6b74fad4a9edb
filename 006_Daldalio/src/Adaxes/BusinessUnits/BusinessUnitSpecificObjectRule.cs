/*
 * A business unit membership rule that names one directory object in one of three forms: a GUID, a
 * DN template whose value references are resolved through the base class, or an already bound
 * object. Each setter makes its own form the active one and clears the others, while the Object
 * and ObjectGuid getters bind lazily and cache the bound object and its GUID in the fields. Most
 * queries first call ObjectExists, so a missing object makes the rule match nothing instead of
 * throwing. IncludeMembers hands the object's GUID bytes to a member list builder, and
 * ReadXml/WriteXml persist either the template or the GUID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class BusinessUnitSpecificObjectRule : MembershipRuleBase, IAdmBusinessUnitSpecificObjectRule, IAdmBusinessUnitMembershipRule, IBusinessUnitMembersSearchResultSourceProvider
	{
		private const string attrObjectGuid = "objectGuid";
		private const string attrObjectDnTemplate = "objectDnTemplate";
		private const string currentVersion = "2.0";
		/// <summary>
		/// The three forms of the target. The ObjectGuid and Object getters may fill objectGuid and
		/// baseObject as caches even while objectDnTemplate is still set.
		/// </summary>
		private Guid objectGuid;
		private string objectDnTemplate;
		private IAdmTop baseObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessUnitSpecificObjectRule"/> class.
		/// </summary>
		public BusinessUnitSpecificObjectRule()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessUnitSpecificObjectRule"/> class using the specified parameters.
		/// </summary>
		public BusinessUnitSpecificObjectRule(IAdmObject objectToResolveValueReferences,
			IAdmBusinessUnitMembershipRules parentList, ClientContext clientContext, bool pipelined)
			: base(objectToResolveValueReferences, parentList, clientContext, pipelined)
		{
		}

		#region IAdmBusinessUnitMembershipRule Members

		public override ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type
		{
			get
			{
				return ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC;
			}
		}

		#endregion

		#region IBusinessUnitMembershipRule methods

		public override bool IsObjectAffected(IAdmTop obj)
		{
			#region Validate arguments

			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// With no GUID, no template and no bound object, the rule names nothing, so the call
			// is rejected rather than answered.
			if(objectGuid == Guid.Empty && string.IsNullOrEmpty(ObjectDnTemplate) && baseObject == null)
			{
				throw new InvalidOperationException();
			}

			#endregion

			// ObjectExists binds through the template and caches the result, so the ObjectGuid
			// read below normally needs no second bind.
			if(objectGuid == Guid.Empty && !ObjectExists())
			{
				//It is acceptable that object can not exist yet.
				return false;
			}

			// An empty GUID here means the candidate has no object info yet, and it is treated as
			// not affected.
			Guid guid = ((IAdmObject)AdsiHelper.GetPipelined<IAdmTop>(obj, false)).ObjectInfo.ObjectGuid;
			if(guid == Guid.Empty)
			{
				//Can't get object info (probably object is not created yet).
				return false;
			}

			return ObjectGuid.Equals(guid);
		}

		public override ICollection<string> FilterByMembership(ICollection<string> dns)
		{
			if(dns == null)
			{
				throw new ArgumentNullException("dns");
			}

			if(!ObjectExists())
			{
				return Array.Empty<string>();
			}

			try
			{
				// At most one DN is returned, and it is the caller's own string, matched
				// case-insensitively; for example, { "CN=A,DC=x", "cn=b,dc=x" } against an object
				// DN of "CN=B,DC=X" yields { "cn=b,dc=x" }.
				AdsPath objectPath = ((IAdmObject)Object).ObjectInfo.Path;
				foreach(string dn in dns)
				{
					if(StringComparer.InvariantCultureIgnoreCase.Equals(objectPath.DN, dn))
					{
						return new[] { dn };
					}
				}
				return Array.Empty<string>();
			}
			catch(COMException ex)
			{
				// Only these two COM error codes turn into an empty result; any other COM error is
				// rethrown.
				if(ex.ErrorCode == ComHresult.FromWin32(8240) ||
					ex.ErrorCode == ComHresult.FromWin32(8242))
				{
					return Array.Empty<string>();
				}

				throw;
			}
		}

		public override bool CanHaveObjectsInDomain(string domainName)
		{
			#region Validate arguments

			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");
			#endregion

			if(!ObjectExists())
			{
				return false;
			}

			try
			{
				// The domain is derived from the bound object's DN and compared ordinally,
				// ignoring case.
				string objectDomain = AdsiHelper.GetObjectDomain(((IAdmObject)Object).ObjectInfo.DN);
				return StringComparer.OrdinalIgnoreCase.Equals(objectDomain, domainName);
			}
			catch(COMException ex)
			{
				if(ex.ErrorCode == ComHresult.FromWin32(8240) ||
					ex.ErrorCode == ComHresult.FromWin32(8242))
				{
					return false;
				}

				throw;
			}
		}

		public override void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder,
			BusinessUnitIncludeMembersOptions options, CancellationToken cancellationToken)
		{
			#region Validate arguments

			if(builder == null)
			{
				throw new ArgumentNullException("builder");
			}

			if(objectGuid == Guid.Empty && string.IsNullOrEmpty(ObjectDnTemplate) && baseObject == null)
			{
				throw new InvalidOperationException();
			}

			#endregion

			if(objectGuid == Guid.Empty && !ObjectExists())
			{
				return;
			}

			// The ObjectGuid getter can still return Guid.Empty when the bound object reports no
			// GUID, and then nothing is added.
			Guid objGuid = ObjectGuid;
			if(objGuid == Guid.Empty)
			{
				return;
			}

			byte[] guidBytes = objGuid.ToByteArray();

			// A null options object counts as the usual case, so an exclude rule only calls
			// builder.Exclude and adds no include.
			if(Exclude)
			{
				if(options?.TreatExcludeRulesAsInclude == true)
				{
					//We are in special case that don't use "exclude".
				}
				else
				{
					//We are in usual case
					builder.Exclude(guidBytes);
					return;
				}
			}

			//Here Exclude==false or TreatExcludeRulesAsInclude==true
			AdsPath objPath = null;
			// A rule known only by its GUID passes a null path to the builder.
			if(baseObject != null)
			{
				objPath = ((IAdmObject)baseObject).ObjectInfo.Path;
			}

			// The concrete builder receives the AdsPath itself; any other builder receives its
			// string form, or null.
			BusinessUnitMemberListBuilder builderEx = builder as BusinessUnitMemberListBuilder;
			if(builderEx != null)
			{
				builderEx.IncludeWithAdsPath(guidBytes, objPath);
			}
			else
			{
				builder.Include(guidBytes, objPath == null ? null : objPath.ToString());
			}
		}

		public override IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg)
		{
			warningsArg = null;
			// Only the DN template differs in the result; warningsArg stays null when there is no
			// template or no warnings.
			BusinessUnitSpecificObjectRule rule = (BusinessUnitSpecificObjectRule)this.MemberwiseClone(false);

			if(!string.IsNullOrEmpty(this.ObjectDnTemplate))
			{
				List<string> warnings = new List<string>();
				// Assigning a non-empty resolved DN through the setter also clears the copy's
				// bound object and GUID.
				rule.ObjectDnTemplate = ResolveDnValueReferences(ObjectDnTemplate, warnings);
				if(warnings.Count > 0)
				{
					warningsArg = warnings.ToArray();
				}
			}

			return rule;
		}

		#endregion

		#region IAdmBusinessUnitSpecificObjectRule Members

		public IAdmTop Object
		{
			get
			{
				// BindToObject prefers the template over the GUID and returns null when both are
				// empty, so this getter can return null.
				if(this.baseObject == null)
				{
					this.baseObject = BindToObject(this.objectGuid, this.objectDnTemplate);
				}

				return this.baseObject;
			}
			set
			{
				// Assigning an object makes it the only form; the GUID is read from it later by
				// the ObjectGuid getter.
				this.objectGuid = Guid.Empty;
				this.objectDnTemplate = String.Empty;
				this.baseObject = AdsiHelper.GetPipelined<IAdmTop>(value, Pipelined);
			}
		}

		public string ObjectDnTemplate
		{
			get
			{
				return this.objectDnTemplate;
			}
			set
			{
				this.objectDnTemplate = value;
				// A null or empty template leaves the GUID and the bound object untouched.
				if(!string.IsNullOrEmpty(this.objectDnTemplate))
				{
					this.baseObject = null;
					this.objectGuid = Guid.Empty;
				}
			}
		}

		public string ObjectPath
		{
			get
			{
				if(this.ObjectGuid == Guid.Empty)
				{
					return null;
				}

				// The path is built from the GUID, so a template-based rule reports a GUID path
				// after it binds.
				return new AdsPath(this.ObjectGuid).ToString();
			}
			set
			{
				// A GUID path is used directly; any other path is bound once to learn its GUID.
				// Both branches go through the ObjectGuid setter, which clears the other forms.
				AdsPath path = new AdsPath(value);
				if(path.PathType == AdsPathType.Guid)
				{
					this.ObjectGuid = path.Guid;
				}
				else
				{
					IAdmObject obj = AdmObjectBinder.BindToObject(path);
					this.ObjectGuid = obj.ObjectInfo.ObjectGuid;
				}
			}
		}

		#endregion

		#region IBusinessUnitMembersSearchResultSourceProvider Members

        ISearchResultSource IBusinessUnitMembersSearchResultSourceProvider.GetMembersSearchResultSource(IAdmObject rulesHolder,
			HashSet<Guid> objectsToExclude, ClientContext clientContext)
		{
			if(!this.ObjectExists())
			{
				return null;
			}

			IAdmObject obj = (IAdmObject)this.Object;
			if(objectsToExclude != null && objectsToExclude.Contains(obj.ObjectInfo.ObjectGuid))
			{
				return null;
			}

			// A base-scope search on the object's own path yields only that object; null is
			// returned when it is missing or in objectsToExclude.
			SearchParameters searchParameters = new SearchParameters
			{
				BaseObjectPath = obj.ObjectInfo.Path,
				SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE
			};

			return DefaultSearchResultSourceFactory.Instance.CreateSource(searchParameters, clientContext, false);
		}

		#endregion

		#region Helpers.

		protected Guid ObjectGuid
		{
			get
			{
				if(this.objectGuid == Guid.Empty)
				{
					// The template is resolved and bound only when no object is bound yet, and the
					// GUID found is cached so later reads skip binding.
					if(baseObject == null && !string.IsNullOrEmpty(ObjectDnTemplate))
					{
						this.baseObject = BindToObject(Guid.Empty, ObjectDnTemplate);
					}

					if(baseObject != null)
					{
						IAdmTop obj = AdsiHelper.GetPipelined<IAdmTop>(baseObject, false);
						this.objectGuid = ((IAdmObject)obj).ObjectInfo.ObjectGuid;
					}
				}

				return this.objectGuid;
			}
			set
			{
				// Setting a GUID discards the bound object and the template, making the GUID the
				// only form.
				this.baseObject = null;
				this.objectDnTemplate = null;
				this.objectGuid = value;
			}
		}

		private bool ObjectExists()
		{
			// A cached bound object is taken as existing without asking the directory again.
			if(this.baseObject != null)
			{
				//The object is already bound. It exists.
				return true;
			}

			try
			{
				// Reading Object binds on demand; it is null when neither a GUID nor a template is
				// set.
				return Object != null;
			}
			catch(COMException ex)
			{
				if(ex.ErrorCode == ComHresult.FromWin32(8240) ||
					ex.ErrorCode == ComHresult.FromWin32(8242) ||
					ex.ErrorCode == ComHresult.FromWin32(8207) ||
					ex.ErrorCode == ComHresult.FromWin32(8250) ||
					ex.ErrorCode == -2147463167)
				{
					//We need to process here all these error codes that may arise when 
					//there is no such object. Otherwise business unit member list 
					//may not reflect changes that relate to values corresponding to 
					//other rules in business unit or domain after calling 
					//IncludeMembers() on this rule.
					return false;
				}

				throw;
			}
			catch(InvalidDNException)
			{
				// BindToObject throws InvalidDNException when the template resolves to an empty
				// DN, which is treated here as a missing object.
				return false;
			}
		}

		#endregion

		#region IXmlSerializable Members

		public override void ReadXml(XmlReader reader)
		{
			#region Validate arguments

			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			#endregion

			// The template attribute wins; the GUID attribute is read only when the template is
			// absent or empty.
			string guidString = XmlSerializationHelper.ReadStringAttribute(reader, attrObjectDnTemplate, null, false);

			if(!string.IsNullOrEmpty(guidString))
			{
				//adm-DNTemplate attribute could be processed only after 
				//ObjectToResolveValueReferences property was assigned.
				ObjectDnTemplate = guidString;
			}
			else
			{
				this.ObjectGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrObjectGuid, null, true);
			}

			// The base class reads the exclude and disabled attributes after the target is set.
			base.ReadXml(reader);
		}

		public override void WriteXml(XmlWriter writer)
		{
			#region Validate arguments

			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			#endregion

			XmlSerializationHelper.WriteVersionAttribute(writer, BusinessUnitSpecificObjectRule.currentVersion);

			// The GUID attribute is always written; it holds Guid.Empty when a template is stored,
			// and ReadXml then ignores it because the template takes precedence.
			Guid objGuid = Guid.Empty;

			if(!string.IsNullOrEmpty(this.ObjectDnTemplate))
			{
				writer.WriteAttributeString(attrObjectDnTemplate, null, this.ObjectDnTemplate);
			}
			else
			{
				// The ObjectGuid getter may bind to a bound object here just to learn its GUID.
				objGuid = this.ObjectGuid;
			}

			XmlSerializationHelper.WriteGuidAttribute(writer, attrObjectGuid, null, objGuid);

			base.WriteXml(writer);
		}

		#endregion
	}
}
