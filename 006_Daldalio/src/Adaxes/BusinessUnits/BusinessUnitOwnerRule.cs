using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
    /// <summary>
    /// Represents Owner rule.
    /// </summary>
    /// <remarks>
    /// Read and write operations with the COM component properties are case-insensitive.
    /// </remarks>
    [ComVisible(true)]
    public class BusinessUnitOwnerRule : MembershipRuleBase
    {
        #region Public properties
        /// <summary>
        /// Returns the type of the business unit membership rule.
        /// </summary>
        /// <value>
        /// An <see cref="ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM">ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM</see> 
        /// value specifying the type of the membership rule.
        /// </value>
        public override ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type
        {
            get { return ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER; }
        }
        #endregion

        #region Public methods
        public BusinessUnitOwnerRule() : base() { }

        public BusinessUnitOwnerRule(IAdmObject objectToResolveValueReferences, IAdmBusinessUnitMembershipRules parentList, ClientContext clientContext, bool pipelined)
            : base(objectToResolveValueReferences, parentList, clientContext, pipelined) { }

        /// <summary>
        /// Checks whether the target object is affected by this rule.
        /// </summary>
        /// <param name="obj">
        /// An IAdmTop representing the object to check membership in the business unit for.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// An error occurs if the value of <paramref name="obj"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        /// <returns>
        /// Boolean flag indicating whether the target object affects this rule.
        /// </returns>
        public override bool IsObjectAffected(IAdmTop obj)
		{
			if(obj == null)
				throw new System.ArgumentNullException(nameof(obj));

            // An owner rule never reports an object as affected, whatever the object is.
            return false;
		}

        /// <summary>
        /// Filters the target objects according to their membership in this rule.
        /// </summary>
        /// <param name="dns">Distinguished names of the target objects.</param>
        /// <exception cref="System.ArgumentNullException">
        /// An error occurs if the value of <paramref name="dns"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        /// <returns>
        /// Distinguished names of the objects included in this rule.
        /// </returns>
        public override ICollection<string> FilterByMembership(ICollection<string> dns)
        {
            if (dns == null)
                throw new System.ArgumentNullException(nameof(dns));
            
            // Not supported.
            return Array.Empty<string>();
        }

        /// <summary>
        /// Returns flag indicating if this rule can contain objects from the specified domain.
        /// </summary>
        /// <param name="domainName">
        /// The distinguished name of the domain.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The method fails if the value of <paramref name="domainName"/> is a null reference 
        /// (Nothing in Visual Basic) or empty string.
        /// </exception>
        /// <returns>
        /// Boolean flag indicating if this rule can contain objects from the specified domain.
        /// </returns>
        public override bool CanHaveObjectsInDomain(string domainName)
        {
            // The domain name is still checked for null or empty even though the answer is always
            // false.
            ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));
            // Not supported.
            return false;
        }

        /// <summary>
        /// Adds the owners of the rules holder group to the specified list of members.
        /// </summary>
        /// <param name="builder">The list builder to include the newly selected rule's membership items to.</param>
        /// <param name="options">The options customizing the behavior ot this opertaion.</param>
        /// <exception cref="System.ArgumentNullException">
        /// An error occurs if the value of <paramref name="builder"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public override void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder, BusinessUnitIncludeMembersOptions options, System.Threading.CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(builder, nameof(builder));

            // Only group rules holders have owners listed; with no options or any other holder
            // type, nothing is added.
            if (!(options?.RulesHolder is IAdmGroup)) return;

			foreach (var owner in AdsiHelper.GetObjectOwners(options.RulesHolder, null, false, null))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var objGuid = owner.ObjectInfo.ObjectGuid.ToByteArray();
				// When TreatExcludeRulesAsInclude is set, an exclude rule adds its owners as
				// included members, which is how the search factory finds what to exclude.
				if (Exclude && !options.TreatExcludeRulesAsInclude)
					builder.Exclude(objGuid);
				else				
				{
                    var objPath = owner.ObjectInfo.Path;
                    // for optimisation purposes
                    if (builder is BusinessUnitMemberListBuilder typedBuilder)
                        typedBuilder.IncludeWithAdsPath(objGuid, objPath);
                    else
                    builder.Include(objGuid, objPath.ToString());
                }
            }
        }

        /// <summary>
        /// Resolves Value References in the target instance of the membership rule.
        /// </summary>
        /// <param name="warningsArg">
        /// An array of <see cref="System.String">String</see> messages containing 
        /// all warnings, which occured in the process of resolving value references.
        /// </param>
        /// <returns>
        /// An IAdmBusinessUnitMembershipRule representing the rule with resolved 
        /// value references.
        /// </returns>
        public override IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg)
        {
            // There are no value references to resolve, so the same instance is returned with no
            // warnings.
            warningsArg = null;
            return this;
        }

        /// <summary>
        /// Reads an object of type BusinessUnitOwnerRule from an xml element.
        /// </summary>
        /// <param name="reader">XmlReader containing the source XML data.</param>
        /// <returns>None</returns>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new System.ArgumentNullException(nameof(reader));

            base.ReadXml(reader);
        }

        /// <summary>
        /// Writes an object of type BusinessUnitOwnerRule as an xml element to writer
        /// </summary>
        /// <param name="writer">XmlWriter to write with</param>
        /// <returns>None</returns>
		public override void WriteXml(XmlWriter writer)
        {
			if (writer == null)
				throw new System.ArgumentNullException(nameof(writer));
			
			// The version attribute is written before the base writes its own content into the
			// same element.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

            base.WriteXml(writer);
        }
        #endregion

        #region Private members
        private const string currentVersion = "1.0";
        #endregion // Private members
    }
}
