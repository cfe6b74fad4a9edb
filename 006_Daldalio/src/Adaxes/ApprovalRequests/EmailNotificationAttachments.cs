/*
 * Turns octet-string attribute values from property entries into e-mail attachments, keyed by
 * attribute name without regard to case. Add detects each value's file type from its bytes and
 * gives images a random resource ID. It names the file from the attribute's display name, an index
 * when there are several values, and the detected extension. The container then answers lookups by
 * attribute and index, reports whether any image is present and which attributes hold images, and
 * enumerates every attachment. Each attachment becomes either a linked resource or a plain
 * attachment, depending on whether it has a resource ID.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Holds one value's bytes, file name, MIME type, source attribute and optional resource ID;
    /// the fields are set only in the constructor.
    /// </summary>
    public class EmailNotificationAttachment
    {
        private readonly string resourceId;
        private readonly string attributeName;
        private readonly MimeTypeEnum mimeType;
        private readonly string fileName;
        private readonly byte[] rawData;

        /// <summary>
        /// <paramref name="resourceId"/> may be null only in case of regular attachment.
        /// </summary>
        public EmailNotificationAttachment(string resourceId, string attributeName, 
            string fileName, MimeTypeEnum mimeType, byte[] rawData)
        {
            this.resourceId = resourceId;
            this.attributeName = attributeName;
            this.fileName = fileName;
            this.mimeType = mimeType;
            this.rawData = rawData;
        }

        public string ResourceId
        {
            get { return resourceId; }
        }

        public string AttributeName
        {
            get { return attributeName; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public MimeTypeEnum MimeType
        {
            get { return mimeType; }
        }

        public byte[] RawData
        {
            get { return rawData; }
        }

        public MailAttachment ToMailAttachment()
        {
            // A null or empty resource ID gives a plain attachment. Any other value gives a
            // MailLinkedResource carrying that ID, and Add sets an ID only for values detected as
            // images.
            if (String.IsNullOrEmpty(resourceId))
            {
                return new MailAttachment(rawData, fileName);
            }
            else
            {
                return new MailLinkedResource(rawData, fileName, resourceId);
            }
        }
    }

    /// <summary>
    /// Represents container for binary data extracted from attachment. 
    /// If attribute value contains image of supported type it will be exposed to e-mail notification.
    /// </summary>
    internal class EmailNotificationAttachments : IEnumerable<EmailNotificationAttachment>
    {
        /// <summary>
        /// Keys use ordinal case-insensitive comparison, and each list keeps one attribute's values
        /// in the order they were extracted.
        /// </summary>
        private readonly Dictionary<string, IList<EmailNotificationAttachment>> container
            = new Dictionary<string, IList<EmailNotificationAttachment>>(StringComparer.OrdinalIgnoreCase);

        #region IEnumerable<EmailNotificationAttachment> Members

        public IEnumerator<EmailNotificationAttachment> GetEnumerator()
        {
            foreach (var pair in container)
            {
                foreach (var attachment in pair.Value)
                {
                    yield return attachment;
                }
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Extracts attachment attribute value and adds it to the container.
        /// </summary>
        public void Add(IADsPropertyEntry propertyEntry, string objectType)
        {
            // The first entry added for an attribute wins. Later entries with the same name, in
            // any letter case, are ignored even if their values differ.
            if (this.container.ContainsKey(propertyEntry.Name))
            {
                return;
            }

            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                // Template contains <attachment></attachment> without 
                // setting the attribute value.
                return;
            }

            // Only octet-string entries can become attachments, so entries of any other type are
            // skipped.
            if (propertyEntry.ADsType != ADSTYPEENUM.ADSTYPE_OCTET_STRING)
            {
                return;
            }

            // An entry that deletes values leaves nothing to attach.
            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                return;
            }

            // Extract image or other attachment(s) and push it to container.
            byte[][] rawValues = AdsPropertyEntry.ExtractRawValues<byte[]>(propertyEntry, false);
            // An entry without values adds nothing, so the attribute stays absent and TryGetValue
            // returns false for it.
            if (rawValues.IsNullOrEmpty())
            {
                return;
            }

            int rawValuesLength = rawValues.Length;

            var newAttachments = new List<EmailNotificationAttachment>(rawValuesLength);
            for (int i = 0; i < rawValuesLength; i++)
            {
                byte[] rawValue = rawValues[i];
                // Determine the MIME type.
                FileType fileType = MimeParser.GetFileType(rawValue);

                string resourceId = null;
                if (fileType != null && fileType.MimeType.IsImage())
                {
                    // Each image value gets its own random GUID, formatted as 32 hex digits with
                    // no hyphens.
                    resourceId = Guid.NewGuid().ToString("N"); // 32 chars
                }

                int? attachmentIndex = null;
                // The index starts at 1 and is used only for multi-valued entries. Three values
                // with display name Photo and extension png give Photo-1.png, Photo-2.png and
                // Photo-3.png, while a single value gives Photo.png.
                if (rawValuesLength > 1)
                {
                    attachmentIndex = i + 1;
                }

                string attachmentName = GetAttachmentName(
                    propertyEntry.Name, attachmentIndex, objectType, fileType?.Extension);

                var attachment = new EmailNotificationAttachment(
                    resourceId,
                    propertyEntry.Name,
                    attachmentName,
                    fileType?.MimeType ?? MimeTypeEnum.GenericBinary,
                    rawValue);
                
                newAttachments.Add(attachment);
            }

            // The list is stored only after all values are processed, so a failure part way leaves
            // the attribute absent.
            this.container.Add(propertyEntry.Name, newAttachments);
        }

        public bool TryGetValue(string attributeName, int index, out EmailNotificationAttachment attachment)
        {
            attachment = null;

            IList<EmailNotificationAttachment> attachments;
            if (!this.container.TryGetValue(attributeName, out attachments))
            {
                return false;
            }

            // This index is zero-based, unlike the 1-based number used in file names.
            if (index < 0 || index >= attachments.Count)
            {
                return false;
            }

            attachment = attachments[index];
            return true;
        }

        public bool TryGetValues(string attributeName, out IList<EmailNotificationAttachment> result)
        {
            return this.container.TryGetValue(attributeName, out result);
        }

        public bool IsEmpty()
        {
            return this.container.Count == 0;
        }

        public bool HasImages()
        {
            foreach (var pair in this.container)
            {
                foreach (var attachment in pair.Value)
                {
                    if (attachment.MimeType.IsImage())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public IList<string> GetAttributesWithImages()
        {
            List<string> resultList = null;

            foreach (var pair in this.container)
            {
                foreach (var attachment in pair.Value)
                {
                    if (attachment.MimeType.IsImage())
                    {
                        if (resultList == null)
                        {
                            resultList = new List<string>();
                        }

                        resultList.Add(pair.Key);
                        // The loop breaks at the first image, so each attribute is listed at most
                        // once.
                        break;
                    }
                }
            }
            
            // Never returns null; when no attribute holds an image, it returns a shared empty
            // array.
            return resultList ?? (IList<string>)Array.Empty<string>();
        }

        private static string GetAttachmentName(string attributeName, int? valueIndex, string objectType, string extension)
        {
            // The display name comes from PropertyNameHelper, using the object type and
            // ServiceContext.Instance.
            string displayName = PropertyNameHelper.GetDisplayName(attributeName, objectType, ServiceContext.Instance, null);

            var sb = new System.Text.StringBuilder();
            sb.Append(displayName);

            if (valueIndex.HasValue)
            {
                sb.Append("-");
                sb.Append(valueIndex.Value);
            }

            sb.Append(".");
            // An unknown file type gets the bin extension, for example Photo-2.bin.
            sb.Append(extension ?? "bin");

            return sb.ToString();
        }
    }
}
