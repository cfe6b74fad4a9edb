using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.BusinessUnits
{
	/// <summary>
	/// Base class for all business unit membership rules.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class MembershipRuleBase : AdmMarshalByRefObject, IBusinessUnitMembershipRule, IAdmBusinessUnitMembershipRule, IXmlSerializable
	{
		internal const string AttrRuleType = "ruleType";

		private const string attrExclude = "exclude";
		private const string attrDisabled = "disabled";

		private bool exclude;
		private bool disabled;
		private bool pipelined;
		private ClientContext clientContext;
		private IAdmObject objectToResolveValueReferences;
		private IAdmBusinessUnitMembershipRules parentList;

		/// <summary>
		/// Throws an <see cref="InvalidOperationException"/>.
		/// </summary>
		/// <exception cref="InvalidOperationException">This method always
		/// throws an <see cref="InvalidOperationException"/>.</exception>
		protected MembershipRuleBase()
		{
			//Any business unit membership rule must reference to an object which
			//value references would be resolved.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MembershipRuleBase"/>
		/// class using the specified parameters.
		/// </summary>
		/// <param name="objectToResolveValueReferences">The object
		/// whose value references will be resolved when specifying
		/// membership rules. It is used for <see
		/// cref="MembershipRuleBase.ResolveDnValueReferences"/>, hence the
		/// object will be the holder of the business units.</param>
		/// <param name="parentList">Reference to the membership rules list
		/// that this rule will belong to. Can be specified as
		/// <see langword="null"/>. If not <see langword="null"/> then the
		/// parentList.<see cref="IAdmBusinessUnitMembershipRules.SetItemsChanged"/>
		/// will be called if <see cref="MembershipRuleBase.Exclude"/> will change
		/// the value.</param>
		/// <param name="clientContext">Client context to use when binding to
		/// objects using IADsPathname or <see cref="AdmObjectBinder"/>.</param>
		/// <param name="pipelined">Indicates whether an object referenced by the
		/// rule is pipelined by a previous command.</param>
		protected MembershipRuleBase(IAdmObject objectToResolveValueReferences,
			IAdmBusinessUnitMembershipRules parentList, ClientContext clientContext, bool pipelined)
		{
			// Each argument may be null. A null resolver object makes templates pass through
			// unresolved, and a null parentList skips change notification.
			this.objectToResolveValueReferences = objectToResolveValueReferences;
			this.clientContext = clientContext;
			this.pipelined = pipelined;
			this.parentList = parentList;
		}

		#region IBusinessUnitMembershipRule Members

		/// <summary>
		/// Gets the type of the object.
		/// </summary>
		public abstract ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type { get; }

		public bool Exclude
		{
			get
			{
				return this.exclude;
			}
			set
			{
				this.exclude = value;
				// Changing Exclude notifies the owning list, even when the value stays the same.
				// Disabled does not notify.
				parentList?.SetItemsChanged();
			}
		}

		public bool Disabled
		{
			get
			{
				return this.disabled;
			}
			set
			{
				this.disabled = value;
			}
		}

		/// <summary>
		/// Determines whether the rule specifies an object
		/// that is affected by the rule.
		/// </summary>
		/// <param name="obj">Object to verify.</param>
		/// <returns>
		/// <see langword="True"/> if object is affected by the membership rule;
		/// otherwise <see langword="false"/>.
		/// </returns>
		public abstract bool IsObjectAffected(IAdmTop obj);

		/// <summary>
		/// Given a list of objects DNs filters out objects
		/// not affected by rule.
		/// </summary>
		/// <param name="dns">A list of of objects DNs.</param>
		/// <returns>
		/// List of filtered objects DNs.
		/// </returns>
		public abstract ICollection<string> FilterByMembership(ICollection<string> dns);

		/// <summary>
		/// Determines whether the rule might affect objects residing in
		/// the specified domain.
		/// </summary>
		/// <param name="domainName">Fully qualified domain name.
		/// Can't be a null or empty string.</param>
		/// <returns>
		/// <see langword="True"/> if rule can contain objects in
		/// a domain; otherwise <see langword="false"/>.
		/// </returns>
		public abstract bool CanHaveObjectsInDomain(string domainName);

		/// <summary>
		/// Puts an object specified by the rule into the builder.
		/// </summary>
		/// <param name="builder">Interface containing objects
		/// that belong to a business unit.</param>
		/// <param name="options">Additional options.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <exception cref="ArgumentNullException"><paramref name="builder"/> is
		/// <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">
		/// Object to which a rule refers wasn't bound.
		/// </exception>
		public abstract void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder,
			BusinessUnitIncludeMembersOptions options, CancellationToken cancellationToken);

		/// <summary>
		/// Puts an object specified by the rule into the builder.
		/// </summary>
		/// <param name="builder">Interface containing objects
		/// that belong to a business unit.</param>
		/// <exception cref="ArgumentNullException"><paramref name="builder"/> is
		/// <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">
		/// Object to which a rule refers wasn't bound.
		/// </exception>
		public void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder)
		{
			// The defaults are null options, which keep exclude semantics, and a token that cannot
			// be cancelled.
			this.IncludeMembers(builder, null, CancellationToken.None);
		}

		/// <summary>
		/// Resolves all Adaxes object references occurring in the values of
		/// the properties returning <see cref="System.String"/> on the rule
		/// (usually - rule's DNs).
		/// </summary>
		/// <param name="warningsArg">When this method returns contains the list
		/// of warnings generated while resolving object references.</param>
		/// <returns>
		/// Membership rule with resolved value references.
		/// </returns>
		public abstract IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg);

		#endregion

		#region IXmlSerializable Members

		/// <summary>
		/// Not supported. Please see the
		/// <see cref="MembershipRuleBase.WriteXml"/> and <see
		/// cref="MembershipRuleBase.ReadXml"/> methods to get a
		/// serialization protocol.
		/// </summary>
		/// <exception cref="NotImplementedException">This method always throws the
		/// <see cref="NotImplementedException"/>.</exception>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			// The XML shape is defined by ReadXml and WriteXml, not by a schema.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads common attributes of the business unit membership rule from XML.
		/// </summary>
		/// <param name="reader">XML reader.</param>
		/// <exception cref="ArgumentNullException"><paramref name="reader"/> is
		/// <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException">The
		/// <see cref="XmlReader.NodeType"/> property of the <paramref
		/// name="reader"/> is not equal to <see cref="XmlNodeType.Element"/>.</exception>
		public virtual void ReadXml(XmlReader reader)
		{
			#region Validate arguments

			if(reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The rule's fields are XML attributes, so the reader must be positioned on the rule's
			// element.
			if(reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			#endregion

			// The exclude attribute is required, while disabled is optional. Derived readers call
			// this after reading their own attributes.
			this.exclude = XmlSerializationHelper.ReadBoolAttribute(reader, attrExclude, null, true);
			this.disabled = XmlSerializationHelper.ReadBoolAttribute(reader, attrDisabled, null, false);
		}

		/// <summary>
		/// Writes common attributes of the business unit membership rule in XML.
		/// </summary>
		/// <param name="writer">XML writer.</param>
		/// <exception cref="ArgumentNullException"><paramref name="writer"/> is
		/// <see langword="null"/>.</exception>
		public virtual void WriteXml(XmlWriter writer)
		{
			#region Validate arguments

			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			#endregion

			// The rule type is written as an int so that a reader can choose the concrete rule
			// class before calling its ReadXml.
			XmlSerializationHelper.WriteIntAttribute(writer, AttrRuleType, null, (int)this.Type);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrExclude, null, this.Exclude);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrDisabled, null, this.disabled);
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether an object referenced by the rule
		/// is pipelined by a previous command.
		/// </summary>
		protected bool Pipelined
		{
			get { return this.pipelined; }
		}

		/// <summary>
		/// Gets a value indicating the client context to use when binding
		/// to objects using IADsPathname or <see cref="AdmObjectBinder"/>.
		/// </summary>
		protected ClientContext ClientContext
		{
			get { return this.clientContext; }
		}

		/// <summary>
		/// Gets a value indicating the object whose value references will be
		/// resolved when specifying membership rules in the business unit.
		/// </summary>
		protected IAdmObject ObjectToResolveValueReferences
		{
			get { return this.objectToResolveValueReferences; }
		}

		/// <summary>
		/// Binds to specified object using its GUID or DN template.
		/// </summary>
		/// <param name="guid">GUID of an object to bind.</param>
		/// <param name="dnTemplate">DN template of an object to bind.</param>
		/// <returns>
		/// The interface representing the AD object with specified GUID
		/// or DN template. Returns <see langword="null"/> if both
		/// arguments are <see langword="null"/> or empty.
		/// </returns>
		protected IAdmTop BindToObject(Guid guid, string dnTemplate)
		{
			// Only objectGuid is requested at bind time, because callers need only the identity of
			// the object.
			string[] propertyNames = new[] { "objectGuid" };
			if(!string.IsNullOrEmpty(dnTemplate))
			{
				string root = this.ResolveDnValueReferences(dnTemplate, null);
				// A template whose references resolve to nothing is reported as an invalid DN.
				// ObjectExists turns that into "not found".
				if(string.IsNullOrEmpty(root))
				{
					throw new InvalidDNException(ExceptionHelper.FormatMessage(Strings.ErrorEmptyDnAfterResolvingReferencesTemplate, dnTemplate));
				}

				// A template wins over a GUID when both are given.
				return AdmObjectBinder.BindToObject(new AdsPath("Adaxes", null, root), this.ClientContext, this.Pipelined, propertyNames);
			}

			if(guid != Guid.Empty)
			{
				return AdmObjectBinder.BindToObject(guid, this.ClientContext, this.Pipelined, propertyNames);
			}

			// With no template and an empty GUID there is nothing to bind, so the result is null
			// rather than an exception.
			return null;
		}

		/// <summary>
		/// Resolves references to other objects in specified DN template
		/// using the <see cref="MembershipRuleBase.ObjectToResolveValueReferences"/>
		/// object.
		/// </summary>
		/// <param name="dnTemplate">DN template to resolve values references.</param>
		/// <param name="warnings">Collection to be filled in with warnings about
		/// problems that occurred while resolving values references.</param>
		/// <returns>
		/// Version of DN template with successfully resolved value references.
		/// </returns>
		protected internal string ResolveDnValueReferences(string dnTemplate, IList<string> warnings)
		{
			if(string.IsNullOrEmpty(dnTemplate))
			{
				return null;
			}

			// With no object to resolve against, the template is returned unchanged, references
			// included.
			if(ObjectToResolveValueReferences == null)
			{
				return dnTemplate;
			}

			ValueReferencesHelper resolver = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInDnTemplate,
				Strings.ErrorInvalidReferencesInDnTemplate,
				Strings.ErrorEmptyDnAfterResolvingReferencesTemplate);

			string resolvedDn = resolver.ResolveValueReference(dnTemplate, (IAdmTop)this.ObjectToResolveValueReferences);

			// The warnings list is optional, so passing null discards resolver warnings.
			if(warnings != null && (resolver.Warnings.Length > 0))
			{
				foreach(string tmp in resolver.Warnings)
				{
					warnings.Add(tmp);
				}
			}

			return resolvedDn;
		}
	}
}
