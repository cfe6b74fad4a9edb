/*
 * Replaces a trailing substring, matched case-insensitively, in the attribute values of Attribute,
 * Add and Modification LDIF records. For example, with "ou=old" replaced by "ou=new", the value
 * "cn=x,OU=Old" becomes "cn=x,ou=new". The method returns whether any value changed.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.Protocols;
using System.Text;

#pragma warning disable SAXX5008	// Updates LDIF

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class ReplaceTailStringModifier : LdifRecordModifier
	{
		public ReplaceTailStringModifier(string stringToReplace, string stringReplacement)
		{
			this.stringToReplace = stringToReplace;
			this.stringReplacement = stringReplacement;
		}

		public override bool ModifyRecord(
			ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
		{
			// The content types that contain a collection of values.
			//
			IEnumerable directoryAttributeCollection;
			switch (ldifRecord.Content.ContentType)
			{
				case LdifContentType.Attribute:
					directoryAttributeCollection = ((LdifAttributeContent)ldifRecord.Content).Attributes;
					break;
				case LdifContentType.Add:
					directoryAttributeCollection = ((LdifAddContent)ldifRecord.Content).Attributes;
					break;
				case LdifContentType.Modification:
					directoryAttributeCollection = ((LdifModifyContent)ldifRecord.Content).Modifications;
					break;
				default:
					// Other content types carry no value collection, so they pass through and
					// return false.
					directoryAttributeCollection = null;
					break;
			}

			bool modified = false;
			if (directoryAttributeCollection != null)
			{
				foreach (DirectoryAttribute directoryAttribute in directoryAttributeCollection)
				{
					for (int valueIndex = 0; valueIndex < directoryAttribute.Count; valueIndex++)
					{
						object value = directoryAttribute[valueIndex];
						string strValue;
						var binaryValue = value as byte[];
						if (binaryValue != null)
						{
							try
							{
								// Strict UTF-8 decoding throws on invalid bytes, and
								// DecoderFallbackException derives from ArgumentException, so
								// binary values that are not text are skipped.
								strValue = new UTF8Encoding(false, true).GetString(binaryValue);
							}
							catch (ArgumentException)
							{
								strValue = null;
							}
						}
						else
						{
							strValue = value as string;
						}

						if (strValue != null && strValue.EndsWith(
							stringToReplace, StringComparison.OrdinalIgnoreCase))
						{
							// Replace and modify the LDIF record.
							//
							strValue = strValue.Substring(
								0, strValue.Length - stringToReplace.Length) + stringReplacement;
							// The new value is stored as a string even when the original value was
							// a byte array.
							directoryAttribute[valueIndex] = strValue;
							modified = true;
						}
					}
				}
			}
			return modified;
		}

		private readonly string stringToReplace;
		private readonly string stringReplacement;
	}
}
