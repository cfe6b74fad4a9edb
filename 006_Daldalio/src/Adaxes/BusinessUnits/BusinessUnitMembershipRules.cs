using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.BusinessUnits
{
	/// <summary>
	/// Represents a list of business unit membership rules.
	/// </summary>

	[Guid("1CFB7D80-6ED1-4df1-9AB7-1F3D135067ED"),
	ComVisible(true)]
	[XmlRoot(ElementName = BusinessUnitMembershipRules.TagMembershipRules, Namespace = Constants.AdaxesPersistenceNamespace)]
	public sealed class BusinessUnitMembershipRules : AdmMarshalByRefObject, IAdmBusinessUnitMembershipRules, IXmlSerializable
	{
		#region IAdmBusinessUnitMembershipRules members

		/// <summary>
		/// Creates a new business unit membership rule of the specified type.
		/// </summary>
		/// <param name="typeArg">
		/// One of the <see cref="ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM"/> values specifying a type 
		/// of the rule to create.
		/// </param>
		/// <returns>
		/// A new IAdmBusinessUnitMembershipRule representing the created rule.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// An error occurs if the value of <paramref name="typeArg"/> specifies an unsupported or 
		/// not existing type of rules.
		/// </exception>
		public IAdmBusinessUnitMembershipRule Create(ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM typeArg)
		{
			// Each new rule gets the same value-reference object, client context and pipelining
			// flag as this list, and a reference to this list as its parent; the rule is not added
			// to the list here.
			switch (typeArg)
			{
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY:
					return new BusinessUnitQueryRule(objectToResolveValueReferences, this, ClientContext, Pipelined);
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER:
					return new BusinessUnitContainerRule(objectToResolveValueReferences, this, ClientContext, Pipelined);
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP:
					return new BusinessUnitGroupRule(objectToResolveValueReferences, this, ClientContext, Pipelined);
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC:
					return new BusinessUnitSpecificObjectRule(objectToResolveValueReferences, this, ClientContext, Pipelined);
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER:
					return new BusinessUnitOwnerRule(objectToResolveValueReferences, this, ClientContext, Pipelined);
				default:
					throw new System.ArgumentException(
						string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorUnsupportedBusinessUnitMembershipRuleTypeTemplate, typeArg),
						nameof(typeArg));
			}
		}

		/// <summary>
		/// Returns the object at the specified position in this list of the rules.
		/// </summary>
		/// <param name="index">The index of the rules.</param>
		/// <returns>The rule object at the specified position in this list of the rules.</returns>
		/// <exception cref="System.Runtime.InteropServices.COMException">
		/// The method fails if the value of <paramref name="index"/> is outside of the bounds of 
		/// this list.
		/// </exception>
		public IAdmBusinessUnitMembershipRule GetObject(int index)
		{
			// Both negative and past-the-end indexes raise the same COM error rather than the
			// list's own out-of-range exception, so COM callers see one HRESULT for any bad index.
			if (index < 0 || index >= Rules.Count)
				throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();

			return Rules[index];
		}

		/// <summary>
		/// Returns the number of rules in this list of rules.
		/// </summary>
		/// <value>Number of rules in the list of rules.</value>
		public int Count
		{
			get { return Rules.Count; }
		}

		/// <summary>
		/// Adds the specified rule to this list of rules.
		/// </summary>
		/// <param name="rule">The rule to be added to the list of rules.</param>
		public void Add(IAdmBusinessUnitMembershipRule rule)
		{
			if (rule == null)
				throw new System.ArgumentNullException(nameof(rule));

			Rules.Add(rule);
			// Any change to the list clears the sorted flag, so the next write or member search
			// sorts again.
			SetItemsChanged();
		}

		/// <summary>
		/// Removes the specified rule from this list of rules.
		/// </summary>
		/// <param name="rule">The rule to be removed from the list of rules.</param>
		public void Remove(IAdmBusinessUnitMembershipRule rule)
		{
			if (rule == null)
				throw new System.ArgumentNullException(nameof(rule));

			// Removing a rule that is not in the list changes nothing, but the list is still
			// marked unsorted.
			Rules.Remove(rule);
			SetItemsChanged();
		}

		/// <summary>
		/// Removes all items of this list of rules.
		/// </summary>
		public void Clear()
		{
			Rules.Clear();
			SetItemsChanged();
		}

		#endregion // IAdmBusinessUnitMembershipRules members

		#region IEnumerable members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new MarshalByRefEnumerator<IAdmBusinessUnitMembershipRule>(Rules.GetEnumerator());
		}

		public IEnumerator<IAdmBusinessUnitMembershipRule> GetEnumerator()
		{
			return new MarshalByRefEnumerator<IAdmBusinessUnitMembershipRule>(Rules.GetEnumerator());
		}

        #endregion

        #region IXmlSerializable members

        /// <summary>
        /// Returns no schema for the membershipRules element.
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the membershipRules element to initialize an object of type BusinessUnitMembershipRules.
        /// </summary>
        /// <param name="reader">the XmlReader</param>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new System.ArgumentNullException(nameof(reader));
            if (reader.NodeType != XmlNodeType.Element)
                throw new System.ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));

            // Rules already in the list are dropped before reading, so reading twice does not
            // merge the two lists.
            Clear();

            // The sorted attribute is read before the reader moves off the start element, since
            // attributes are only available while positioned on it.
            bool sorted = XmlSerializationHelper.ReadBoolAttribute(reader, attrSorted, null, true);

            if (!reader.IsEmptyElement)
            {
                reader.Read();	//	<membershipRules version="1.0" sorted="true">

                // Reading stops at the first element that is not a membershipRule in the
                // persistence namespace; such an element and anything after it are left unread.
                while (reader.IsStartElement(tagMembershipRule, Constants.AdaxesPersistenceNamespace)) //	<membershipRule ruleType=”1”>
                {
                    int ruleType = XmlSerializationHelper.ReadIntAttribute(reader, "ruleType", null, true);
                    // An unknown ruleType raises here, before Create would raise its own argument
                    // error.
                    ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM), ruleType);
                    var type = (ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM)ruleType;
                    var rule = Create(type);
                    ((IXmlSerializable)rule).ReadXml(reader);
                    Add(rule);
                    // Moves past the rule's end tag so the loop condition sees the next sibling.
                    reader.Read();	//	</membershipRule>
                }
			}

            // Assigned last because each Add in the loop clears the flag; the stored value is what
            // the XML claimed, not the result of a sort.
            this.sorted = sorted;
        }

        /// <summary>
        /// Writes an object of type BusinessUnitMembershipRules as an XML membershipRules element.
        /// </summary>
        /// <param name="writer">the XmlWriter</param>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new System.ArgumentNullException(nameof(writer));

            // Rules are always written in comparer order, so the written sorted attribute is true
            // whenever this method runs.
            if (!Sorted)
                Sort();

            XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);
            XmlSerializationHelper.WriteBoolAttribute(writer, attrSorted, null, Sorted);
            foreach (IAdmBusinessUnitMembershipRule rule in Rules)
            {
                writer.WriteStartElement(tagMembershipRule, Constants.AdaxesPersistenceNamespace);
                ((IXmlSerializable)rule).WriteXml(writer);
                writer.WriteEndElement(); //	</membershipRule>
            }
        }

        #endregion

        #region Public and internal methods
        public BusinessUnitMembershipRules() : base()
		{
			//	Parameterless constructor is required by the .NET serialization infrastructure, 
			//	while makes no sence for COM (from the COM side class instances are created 
            //	thru the IAdmBusinessUnit::GetMembershipRules method).
			throw new System.InvalidOperationException();
		}

		public BusinessUnitMembershipRules(IAdmObject objectToResolveValueReferences, ClientContext clientContext, bool pipelined)
			: base()
		{
			this.objectToResolveValueReferences = objectToResolveValueReferences;
			this.clientContext = clientContext;
			this.pipelined = pipelined;
		}

		/// <summary>
		/// Returns the flag indicating that this list of rules is sorted.
		/// </summary>
		/// <value>
		/// Boolean flag indicating that this list of rules is sorted.
		/// </value>
		public bool Sorted
		{
			get { return sorted; }
		}

		/// <summary>
		/// Sorts the rules in the list.
		/// </summary>
		public void Sort()
		{
			Rules.Sort(BusinessUnitMembershipRuleComparer.Instance);
			sorted = true;
		}

		/// <summary>
		/// Marks items of the list of rules as changed, thus the list should be resorted.
		/// </summary>
		public void SetItemsChanged()
		{
			sorted = false;
		}
		#endregion // Public and internal methods

		#region Private properties

		private bool Pipelined { get { return pipelined; } }

		private ClientContext ClientContext { get { return clientContext; } }

		private List<IAdmBusinessUnitMembershipRule> Rules
		{
			get
			{
				// The list is created on first use, so a fresh instance reports zero rules and
				// never returns null.
				if (rules == null)
					rules = new List<IAdmBusinessUnitMembershipRule>();
				return rules;
			}
		}
		#endregion // Private properties

		#region Private members
		internal const string TagMembershipRules = "membershipRules";
		private const string attrSorted = "sorted";
		private const string tagMembershipRule = "membershipRule";
		private const string currentVersion = "1.0";

		private IAdmObject objectToResolveValueReferences;
		private List<IAdmBusinessUnitMembershipRule> rules;
		private bool pipelined;
		private ClientContext clientContext;
		private bool sorted;
		#endregion // Private members
	}
}
