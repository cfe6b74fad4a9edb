/*
 * Describes which directory properties are fetched and copied when directory object DTOs are
 * built, together with display-name properties and optional thumbnail photo settings. Property
 * names are compared without regard to case, and Equals and GetHashCode treat both name lists as
 * unordered sets, so parameter objects listing the same names in any order or case match.
 * BuildAllPropertiesToFetch merges a fixed list of properties fetched for every object with the
 * copy, display-name and thumbnail properties into one array without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    [ServiceRegistration]
    public sealed class CreateDirectoryObjectDtoParameters
    {
        /// <summary>
        /// Fetched for every object whatever the caller asks for; the ";range=0-0" suffix uses LDAP
        /// ranged retrieval to ask for only the first value of role assignments.
        /// </summary>
        private static readonly string[] requiredProperties =
        {
            "objectClass",
            "objectGuid",
            "isDeleted",
            "adm-DirectoryType",
            "msDS-isRODC",
            "userAccountControl",
            "accountExpires",
            "msDS-User-Account-Control-Computed",
            "pwdLastSet",
            "msDS-UserPasswordExpiryTimeComputed",
            "groupType",
            "adm-GroupMembershipType",
            "adm-AzureGroupType",
            "adm-AzureSecurityEnabled",
            "msDS-LastKnownRDN",
            "lastKnownParent",
            "adm-Enabled",
            "adm-RoleAssignments;range=0-0",
            "adm-ColumnSettings",
            "adm-ActivityScopeItems",
            "adm-CustomCommandIcon",
            "adm-BuiltinObjectGuid",
            "displayName",
            "adm-WebUITypeID",
            "adm-ApprovalState",
            "adm-ApprovalRequestorGuid",
            "adm-ApprovalRequestCreationTime",
            "adm-DescriptionOfOperationToApproveXml",
            "adm-DescriptionOfOperationToApproveXml2",
            "adm-DescriptionOfOperationToApprove",
            "adm-DisplayDataOfOperationToApprove",
            "adm-TypeNamesOfOperationToApprove",
            "adm-ReasonOfOperationToApprove",
            "adm-ApprovalRequestProcessingTime",
            "adm-ProcessedByGuid",
            "adm-DenialOrCancelingReason",
            "adm-TargetObjectType",
            "adm-TargetObjectGuid",
            "adm-TargetObjectParentGuid",
            "adm-DirectoryTypeOfOperationToApprove",
        };

        private readonly string[] displayNameProperties;
        /// <summary>
        /// Case-insensitive, so names that differ only in case count as one property.
        /// </summary>
        private readonly HashSet<string> propertiesToCopy = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly FetchThumbnailPhotoInfo thumbnailPhoto;


        /// <summary>
        /// No properties to copy and no thumbnail; the display-name list starts empty so that other
        /// members never see null.
        /// </summary>
        public CreateDirectoryObjectDtoParameters()
        {
            displayNameProperties = Array.Empty<string>();
        }

        /// <summary>
        /// A null property list or display-name array becomes empty; the thumbnail info is stored
        /// as given and may be null.
        /// </summary>
        public CreateDirectoryObjectDtoParameters(IEnumerable<string> propertiesToCopy,
            string[] displayNameProperties, FetchThumbnailPhotoInfo fetchInfo)
        {
            if (propertiesToCopy != null)
            {
                this.propertiesToCopy.UnionWith(propertiesToCopy);
            }

            this.displayNameProperties = displayNameProperties ?? Array.Empty<string>();
            this.thumbnailPhoto = fetchInfo;
        }

        /// <summary>
        /// The property set is copied into a new set, so changes to the new object's
        /// PropertiesToCopy do not reach the prototype; the display-name array and the thumbnail
        /// info are shared by reference.
        /// </summary>
        public CreateDirectoryObjectDtoParameters(CreateDirectoryObjectDtoParameters prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            this.propertiesToCopy = new HashSet<string>(prototype.PropertiesToCopy, StringComparer.OrdinalIgnoreCase);
            this.displayNameProperties = prototype.DisplayNameProperties;
            this.thumbnailPhoto = prototype.thumbnailPhoto;
        }

        /// <summary>
        /// Display names come from the customization when it supplies them; a thumbnail info is
        /// created only when one is requested, using the customization's custom image property
        /// name, which may be null.
        /// </summary>
        public CreateDirectoryObjectDtoParameters(string[] propertiesToCopy, bool fetchThumbnailPhoto,
            ICreateDirectoryObjectDtoCustomization customization = null)
        {
            if (propertiesToCopy != null)
            {
                this.propertiesToCopy.UnionWith(propertiesToCopy);
            }

            if (customization?.DisplayNameProperties != null)
            {
                displayNameProperties = customization.DisplayNameProperties;
            }
            else
            {
                displayNameProperties = Array.Empty<string>();
            }

            if (fetchThumbnailPhoto)
            {
                string customImagePropertyName = customization?.CustomUserImageProperty;
                thumbnailPhoto = new FetchThumbnailPhotoInfo(customImagePropertyName);
            }
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            if (!(obj is CreateDirectoryObjectDtoParameters proto))
            {
                return false;
            }

            // The static object.Equals treats two null thumbnails as equal and otherwise uses
            // FetchThumbnailPhotoInfo's own Equals.
            if (!Equals(this.thumbnailPhoto, proto.thumbnailPhoto))
            {
                return false;
            }

            // Lists of different lengths are unequal at once; lists of the same length are
            // compared as case-insensitive sets, so ["Name", "cn"] equals ["CN", "name"].
            if (this.displayNameProperties.Length != proto.displayNameProperties.Length)
            {
                return false;
            }

            if (this.displayNameProperties.Length > 0)
            {
                var displayNameSet = new HashSet<string>(this.displayNameProperties, StringComparer.OrdinalIgnoreCase);
                if (!displayNameSet.SetEquals(proto.displayNameProperties))
                {
                    return false;
                }
            }

            if (!this.propertiesToCopy.SetEquals(proto.propertiesToCopy))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            if (thumbnailPhoto != null)
            {
                hashCode = thumbnailPhoto.GetHashCode();
            }

            // XOR of the case-insensitive hash of each item does not depend on order, which
            // matches the set comparison in Equals.
            int h = 0;
            foreach (string prop in displayNameProperties)
            {
                h ^= StringComparer.OrdinalIgnoreCase.GetHashCode(prop);
            }

            // Multiplying by 397 before XOR-ing in the next part combines the thumbnail,
            // display-name and copy parts in a fixed order.
            hashCode = (hashCode * 397) ^ h;

            h = 0;
            foreach (string prop in propertiesToCopy)
            {
                h ^= StringComparer.OrdinalIgnoreCase.GetHashCode(prop);
            }

            hashCode = (hashCode * 397) ^ h;

            return hashCode;
        }


        public HashSet<string> PropertiesToCopy => propertiesToCopy;

        public FetchThumbnailPhotoInfo ThumbnailPhoto => thumbnailPhoto;

        public string[] DisplayNameProperties => displayNameProperties;


        public string[] BuildAllPropertiesToFetch()
        {
            // Sized for the worst case, where no names overlap; the extra slot is for the
            // thumbnail property.
            int capacity = requiredProperties.Length + PropertiesToCopy.Count + displayNameProperties.Length;
            if (thumbnailPhoto != null)
            {
                ++capacity;
            }

            var uniqueProperties = new HashSet<string>(capacity, StringComparer.OrdinalIgnoreCase);
            uniqueProperties.UnionWith(requiredProperties);
            uniqueProperties.UnionWith(displayNameProperties);

            if (thumbnailPhoto != null)
            {
                uniqueProperties.Add(thumbnailPhoto.PropertyName);
            }

            foreach (string property in PropertiesToCopy)
            {
                uniqueProperties.Add(property);

                // Asking to copy userAccountControl, in any case, also adds pwdLastSet and
                // adm-CanNotChangePassword to the fetch list.
                if (StringComparer.OrdinalIgnoreCase.Equals(property, "userAccountControl"))
                {
                    uniqueProperties.Add("pwdLastSet");
                    uniqueProperties.Add("adm-CanNotChangePassword");
                }
            }

            // The array follows HashSet enumeration order, which is not guaranteed.
            return uniqueProperties.ToArray();
        }
    }
}
