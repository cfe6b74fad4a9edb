/*
 * Decides whether two service connection point objects match, and builds the LDAP change that
 * makes one match another. A flags value chosen at creation picks which properties take part, and
 * comparison, equality, hashing and the modify request all test those same flags. Strings are
 * matched ordinal and case-insensitive. Multi-valued keyword and binding lists are sorted before
 * they are compared, so the order of their values does not matter. Comparison stops at the first
 * selected property that differs, checking them in a fixed order from distinguished name through
 * description.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.ServiceLocation
{
    #region ServiceConnectionPointComparer Class

    /// <summary>
    /// The class represents the mechanism for comparison of the SCP objects.
    /// The structural difference of the two instances ignores an ordering of values of the multi-value attributes.
    /// </summary>
    internal class ServiceConnectionPointComparer : IComparer<ServiceConnectionPoint>, IEqualityComparer<ServiceConnectionPoint>
    {
        /// <summary>
        /// Bit flags tested with a bitwise AND in every method; a property takes part only when its
        /// flag is set.
        /// </summary>
        private readonly ServiceConnectionPointCompareOptions compareOptions;
        /// <summary>
        /// Used by CreateModifyRequest on the single-valued DNS name and description, so a change
        /// in letter case alone produces no modification.
        /// </summary>
        private readonly StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;

        #region Private methods
        /// <summary>
        /// Private, so instances come only from GetComparer.
        /// </summary>
        private ServiceConnectionPointComparer(ServiceConnectionPointCompareOptions compareOptions)
        {
            this.compareOptions = compareOptions;
        }
        #endregion Private methods	

        #region Public methods

        /// <summary>
        /// Each call returns a new comparer bound to the given flags; nothing is cached or shared
        /// between calls.
        /// </summary>
        public static ServiceConnectionPointComparer GetComparer(ServiceConnectionPointCompareOptions compareOptions)
        {
            return new ServiceConnectionPointComparer(compareOptions);
        }

        /// <summary>
        /// Returns a modify request based on a comparison result.
        /// The object represents a modification that should be performed to make a target SCP same to a source SCP.
        /// </summary>
        /// <param name="oldScp">A target SCP</param>
        /// <param name="newScp">A source SCP</param>
        /// <returns>A modify request that ignores the difference of an identifier and a name of the object</returns>	
        public ModifyRequest CreateModifyRequest(ServiceConnectionPoint oldScp, ServiceConnectionPoint newScp)
        {
            // Starts with no modifications; if no selected attribute differs, the request is
            // returned empty.
            ModifyRequest request = new ModifyRequest();
            request.DistinguishedName = oldScp.DistinguishedName;

            // Comparing only allowed properties based on compareOptions passed in constructor	
            if ((compareOptions & ServiceConnectionPointCompareOptions.Keywords) != 0 && Compare(oldScp.Keywords, newScp.Keywords) != 0)
            {
                DirectoryAttributeModification attributeModification = new DirectoryAttributeModification();

                // Replace swaps the whole value set for the new keywords in their own order; an
                // empty new list gives a Replace with no values, which clears the attribute.
                attributeModification.Name = "keywords";
                attributeModification.Operation = DirectoryAttributeOperation.Replace;

                foreach (string value in newScp.Keywords)
                {
                    attributeModification.Add(value);
                }
                request.Modifications.Add(attributeModification);
            }

            // Two null DNS names count as equal here, so a name missing on both sides adds
            // nothing.
            if ((compareOptions & ServiceConnectionPointCompareOptions.DnsInformation) != 0 &&
                !stringComparer.Equals(oldScp.DnsName, newScp.DnsName))
            {
                DirectoryAttributeModification attributeModification = new DirectoryAttributeModification();

                attributeModification.Name = "serviceDNSName";
                attributeModification.Operation = DirectoryAttributeOperation.Replace;

                // A null DnsName adds no value, which clears the attribute.
                if (newScp.DnsName != null)
                {
                    attributeModification.Add(newScp.DnsName);
                }

                request.Modifications.Add(attributeModification);
            }

            // Handled like keywords: the difference test ignores value order and case, and the new
            // values fully replace the old ones.
            if ((compareOptions & ServiceConnectionPointCompareOptions.BindingInformation) != 0 &&
                Compare(oldScp.BindingInformation, newScp.BindingInformation) != 0)
            {
                DirectoryAttributeModification attributeModification = new DirectoryAttributeModification();

                attributeModification.Name = "serviceBindingInformation";
                attributeModification.Operation = DirectoryAttributeOperation.Replace;

                foreach (string value in newScp.BindingInformation)
                {
                    attributeModification.Add(value);
                }
                request.Modifications.Add(attributeModification);
            }

            // Handled like the DNS name: a null new description adds no value and so clears the
            // attribute.
            if ((compareOptions & ServiceConnectionPointCompareOptions.Description) != 0 &&
                !stringComparer.Equals(oldScp.Description, newScp.Description))
            {
                DirectoryAttributeModification attributeModification = new DirectoryAttributeModification();

                attributeModification.Name = "description";
                attributeModification.Operation = DirectoryAttributeOperation.Replace;

                if (newScp.Description != null)
                {
                    attributeModification.Add(newScp.Description);
                }

                request.Modifications.Add(attributeModification);
            }

            // Holds zero to four modifications, one for each selected attribute that differs.
            return request;
        }
        #endregion Public methods			

        #region IComparer Members

        /// <summary>
        /// Orders two SCPs by the selected properties in this priority: DN, common name, GUID,
        /// keywords, DNS name and type, binding information, class name, vendor, description. The
        /// first nonzero result wins. For example, two objects with different DNs are ordered by DN
        /// alone when that flag is set, whatever their other properties hold.
        /// </summary>
        public int Compare(ServiceConnectionPoint x, ServiceConnectionPoint y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            // A null sorts before any instance; two nulls were already caught as the same
            // reference and return 0.
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            StringComparer stringComparer2 = StringComparer.OrdinalIgnoreCase;

            int retVal = 0;

            // Comparing only allowed properties based on compareOptions passed in constructor	

            if ((compareOptions & ServiceConnectionPointCompareOptions.DistinguishedName) != 0)
            {
                retVal = stringComparer2.Compare(x.DistinguishedName, y.DistinguishedName);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.CommonName) != 0)
            {
                retVal = stringComparer2.Compare(x.CommonName, y.CommonName);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Guid) != 0)
            {
                // Guid.CompareTo gives a sign-only ordering of the two identifiers.
                retVal = x.Guid.CompareTo(y.Guid);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Keywords) != 0)
            {
                // Uses the static list comparison below, so {"b","A"} and {"a","B"} compare equal.
                retVal = Compare(x.Keywords, y.Keywords);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.DnsInformation) != 0)
            {
                retVal = stringComparer2.Compare(x.DnsName, y.DnsName);
                if (retVal != 0)
                {
                    return retVal;
                }

                // DnsNameType is compared as a string here and hashed case-insensitively.
                retVal = stringComparer2.Compare(x.DnsNameType, y.DnsNameType);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.BindingInformation) != 0)
            {
                retVal = Compare(x.BindingInformation, y.BindingInformation);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.ClassName) != 0)
            {
                retVal = stringComparer2.Compare(x.ClassName, y.ClassName);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Vendor) != 0)
            {
                retVal = stringComparer2.Compare(x.Vendor, y.Vendor);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            // Description is the last property checked, so its result is returned directly.
            if ((compareOptions & ServiceConnectionPointCompareOptions.Description) != 0)
            {
                retVal = stringComparer2.Compare(x.Description, y.Description);
                return retVal;
            }

            // With no flags set, retVal stays 0 and every pair of non-null SCPs compares equal.
            return retVal;
        }
        #endregion IComparer Members

        #region IEqualityComparer Members

        /// <summary>
        /// Equality is Compare returning 0, so it follows the same flags and case rules; two nulls
        /// are equal, and a null and an instance are not.
        /// </summary>
        public bool Equals(ServiceConnectionPoint x, ServiceConnectionPoint y)
        {
            return Compare(x, y) == 0;
        }

        /// <summary>
        /// Throws for null rather than returning a hash value.
        /// </summary>
        public int GetHashCode(ServiceConnectionPoint obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Starts from a fixed seed and mixes each selected field in with XOR.
            int retVal = unchecked((int)0xE2790B71);

            // Calculation only for allowed properties based on compareOptions 
            if ((compareOptions & ServiceConnectionPointCompareOptions.DistinguishedName) != 0)
            {
                retVal = retVal ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DistinguishedName);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.CommonName) != 0)
            {
                retVal = retVal ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.CommonName);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Guid) != 0)
            {
                retVal = retVal ^ obj.Guid.GetHashCode();
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Keywords) != 0)
            {
                // The list hash is assigned rather than XORed, so it takes the place of the value
                // built from the earlier fields.
                retVal = GetHashCode(obj.Keywords);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.DnsInformation) != 0)
            {
                // Null fields contribute 0 instead of being hashed.
                retVal = retVal ^ (obj.DnsName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DnsName));
                retVal = retVal ^ (obj.DnsNameType == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DnsNameType));
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.BindingInformation) != 0)
            {
                // Assigned like the keyword hash, so fields before this point do not affect the
                // result when this flag is set.
                retVal = GetHashCode(obj.BindingInformation);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.ClassName) != 0)
            {
                retVal = retVal ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ClassName);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Vendor) != 0)
            {
                retVal = retVal ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Vendor);
            }

            if ((compareOptions & ServiceConnectionPointCompareOptions.Description) != 0)
            {
                retVal = retVal ^ (obj.Description == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Description));
            }

            return retVal;
        }
        #endregion IEqualityComparer Members

        #region Private methods

        /// <summary>
        /// Compares two string lists as multisets, ignoring order and case. Both null or the same
        /// reference gives 0, and a null list sorts first. Otherwise sorted copies are compared
        /// item by item, and if one list runs out first the longer list is greater. Example: {"a"}
        /// against {"a","c"} matches on "a", then x is exhausted while y is not, giving -1.
        /// </summary>
        private static int Compare(System.Collections.ObjectModel.Collection<string> x, System.Collections.ObjectModel.Collection<string> y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            // Sorting copies leaves the callers' collections in their original order.
            string[] xAsArray = new string[x.Count];
            x.CopyTo(xAsArray, 0);
            Array.Sort(xAsArray, StringComparer.OrdinalIgnoreCase);

            string[] yAsArray = new string[y.Count];
            y.CopyTo(yAsArray, 0);
            Array.Sort(yAsArray, StringComparer.OrdinalIgnoreCase);

            int i = 0;
            int j = 0;

            for (; (i < xAsArray.Length) && (j < yAsArray.Length); i++, j++)
            {
                int retVal = StringComparer.OrdinalIgnoreCase.Compare(xAsArray[i], yAsArray[j]);
                if (retVal != 0)
                {
                    return retVal;
                }
            }

            // The loop ended with items left in x, so y is a shorter prefix of x and x sorts after
            // it.
            if (i != xAsArray.Length)
            {
                return 1;
            }

            if (j != yAsArray.Length)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// XORs the case-insensitive hash of each item, so lists with the same items in any order
        /// or case hash alike. An empty list gives 0, and so does {"a","a"}, because equal hashes
        /// cancel out.
        /// </summary>
        private static int GetHashCode(System.Collections.ObjectModel.Collection<string> obj)
        {
            int retVal = 0;

            string[] arr = new string[obj.Count];
            obj.CopyTo(arr, 0);
            Array.Sort(arr, StringComparer.OrdinalIgnoreCase);

            foreach (string item in arr)
            {
                retVal = retVal ^ StringComparer.OrdinalIgnoreCase.GetHashCode(item);
            }

            return retVal;
        }
        #endregion Private methods
    }
    #endregion ServiceConnectionPointComparer Class
}
