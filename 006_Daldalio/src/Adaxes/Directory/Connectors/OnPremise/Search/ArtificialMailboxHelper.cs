/*
 * Lets searches treat certain recipient kinds as extra object classes such as adm-RoomMailbox.
 * UpdateLdapFilter finds equality terms on objectClass or objectCategory that name one of these
 * classes, using the spans found by ParseFilter. It rewrites each such term into a match on
 * msExchRecipientTypeDetails. In the other direction, ProcessSearchResult reads that attribute
 * from a result and adds the matching class to the objectClass values. This works only if the
 * search requested the attribute returned by GetAdditionalProperties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.Search
{
	static class ArtificialMailboxHelper
	{
		/// <summary>
		/// Returns the attribute ProcessSearchResult depends on, for callers to add to the
		/// properties they request.
		/// </summary>
		public static string[] GetAdditionalProperties()
		{
			return additionalProperties;
		}

		/// <summary>
		/// Leaves objectClassProperty unchanged when the attribute is missing or null, or when its
		/// value is not itself a key of recipientTypes2ObjectClasses.
		/// </summary>
		public static void ProcessSearchResult(AdmSearchResultProperty objectClassProperty, AdmSearchResult searchResult)
		{
			if (!searchResult.ContainsProperty("msExchRecipientTypeDetails"))
				return;

			AdmSearchResultProperty recipientTypePropery = searchResult.Properties["msExchRecipientTypeDetails"];
			if (recipientTypePropery.Value == null)
				return;

			long recipientValue;
			try
			{
				// Unboxing needs the stored object to be a boxed long. Any other type, such as a
				// boxed int, throws InvalidCastException and adds no class.
				recipientValue = (long)recipientTypePropery.Value;
			}
			catch (InvalidCastException)
			{
				return;
			}

			string addObjectClass;
			if (recipientTypes2ObjectClasses.TryGetValue(recipientValue, out addObjectClass))
			{
				objectClassProperty.Values.Add(addObjectClass);
			}
		}

		/// <summary>
		/// Returns the filter unchanged when it is null or empty, or when it names none of the five
		/// mailbox classes.
		/// </summary>
		public static string UpdateLdapFilter(string ldapFilter, bool isSearchInTombstone)
		{
			if (string.IsNullOrEmpty(ldapFilter))
				return ldapFilter;

			List<ReplacementItem> replaceItems = ParseFilter(ldapFilter);
			if (replaceItems.Count == 0)
				return ldapFilter;

			var result = new StringBuilder(ldapFilter);
			// Replacing from the last match backwards keeps the start indices of earlier matches
			// valid, since each replacement can change the string's length.
			for (int i = replaceItems.Count - 1; i >= 0; --i)
			{
				string condition;
				const string userAccountsFilter = "(&(sAMAccountType=805306368)";
				ReplacementItem replaceItem = replaceItems[i];
				long recipientType;

				switch (replaceItem.ReplacementType)
				{
					case ReplacementType.RoomMailbox:
						recipientType = 2207613190160L;
						break;
					case ReplacementType.EquipmentMailbox:
						recipientType = 17179869216L;
						break;
					case ReplacementType.LinkedMailbox:
						recipientType = 2L;
						break;
					case ReplacementType.PublicFolderMailbox:
						recipientType = 68719476736L;
						break;
					case ReplacementType.SystemMailbox:
						recipientType = 4948347609088L;
						break;
					default:
						continue;
				}

				// Outside tombstone searches the recipient match is ANDed with a fixed
				// sAMAccountType term. In tombstone searches the recipient match is used on its
				// own.
				if (isSearchInTombstone)
				{
					condition = FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", recipientType);
				}
				else
				{
					condition = userAccountsFilter +
								FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", recipientType) +
								")";
				}

				result.Remove(replaceItem.StartIndex, replaceItem.Length);
				result.Insert(replaceItem.StartIndex, condition);
			}

			return result.ToString();
		}

		/// <summary>
		/// Single-pass state machine that records the span and kind of each simple term matching
		/// three tests, compared without case. Its attribute must be objectClass or objectCategory,
		/// its operator exactly '=', and its value one of the five mailbox class names.
		/// </summary>
		private static List<ReplacementItem> ParseFilter(string ldapFilter)
		{
			var result = new List<ReplacementItem>();

			ParseFilterState state = ParseFilterState.WaitForAttrName;
			var currAttrName = new StringBuilder();
			var currCondition = new StringBuilder();
			var currAttrValue = new StringBuilder();
			StringComparer strComparer = StringComparer.OrdinalIgnoreCase;

			string openBrace = '('.ToString(CultureInfo.InvariantCulture);
			string closeBrace = ')'.ToString(CultureInfo.InvariantCulture);
			string equalChar = '='.ToString(CultureInfo.InvariantCulture);

			for (int i = 0; i < ldapFilter.Length; ++i)
			{
				char ch = ldapFilter[i];
				// Each '(' clears all three buffers, so in nested filters only innermost terms are
				// collected. The closing ')' of a composite term finds empty buffers and is
				// skipped.
				if (ch == '(')
				{
					state = ParseFilterState.ReadAttributeName;
					currAttrName.Clear();
					currCondition.Clear();
					currAttrValue.Clear();
					continue;
				}
				if (ch == ')')
				{
					string attributeNameStr = currAttrName.ToString();
					currAttrName.Clear();
					string conditionStr = currCondition.ToString();
					currCondition.Clear();
					string attributeValueStr = currAttrValue.ToString();
					currAttrValue.Clear();
					state = ParseFilterState.WaitForAttrName;

					if (attributeNameStr.Length > 0 &&
						conditionStr.Length > 0 &&
						attributeValueStr.Length > 0)
					{
						// Rebuilds the span from the buffered pieces. Example:
						// (objectClass=adm-RoomMailbox) gives 1 + 11 + 1 + 15 + 1 = 29, so a
						// closing brace at index 28 yields start 0. The check below confirms the
						// span starts at a '('.
						int actualLength = openBrace.Length + attributeNameStr.Length + conditionStr.Length + attributeValueStr.Length
							+ closeBrace.Length;
						int actualStart = i + 1 - actualLength;

						if (actualStart >= 0 && ldapFilter[actualStart] == '(' &&
							(strComparer.Equals(attributeNameStr, "objectCategory") ||
							strComparer.Equals(attributeNameStr, "objectClass")) &&
							strComparer.Equals(conditionStr, equalChar))
						{
							ReplacementType? replType = null;
							if (strComparer.Equals(attributeValueStr, "adm-RoomMailbox"))
							{
								replType = ReplacementType.RoomMailbox;
							}
							else if (strComparer.Equals(attributeValueStr, "adm-EquipmentMailbox"))
							{
								replType = ReplacementType.EquipmentMailbox;
							}
							else if (strComparer.Equals(attributeValueStr, "adm-LinkedMailbox"))
							{
								replType = ReplacementType.LinkedMailbox;
							}
							else if (strComparer.Equals(attributeValueStr, "adm-PublicFolderMailbox"))
							{
								replType = ReplacementType.PublicFolderMailbox;
							}
							else if (strComparer.Equals(attributeValueStr, "adm-SystemMailbox"))
							{
								replType = ReplacementType.SystemMailbox;
							}

							if (replType != null)
							{
								result.Add(new ReplacementItem(actualStart, actualLength, replType.Value));
							}
						}
					}
					continue;
				}

				switch (state)
				{
					case ParseFilterState.WaitForAttrName:
						continue;
					case ParseFilterState.ReadAttributeName:
						// Any operator character ends the name, and --i re-reads it in
						// ReadCondition. That way the operator text, for example '>=' or ':dn:=',
						// goes into the condition up to and including its '='.
						if (ch == '=' || ch == '>' || ch == '<' || ch == ':')
						{
							state = ParseFilterState.ReadCondition;
							--i;
							continue;
						}
						currAttrName.Append(ch);
						continue;
					case ParseFilterState.ReadCondition:
						currCondition.Append(ch);
						if (ch == '=')
						{
							state = ParseFilterState.ReadAttributeValue;
						}
						continue;
					// Everything after the first '=' up to the closing ')' counts as the value,
					// including any further '=' characters.
					case ParseFilterState.ReadAttributeValue:
						currAttrValue.Append(ch);
						continue;
					default:
						continue;
				}
			}

			return result;
		}

		/// <summary>
		/// Immutable record of one term to replace: its start and length in the original filter,
		/// and the recipient kind to put in its place.
		/// </summary>
		private struct ReplacementItem
		{
			private readonly int startIndex;
			private readonly int length;
			private readonly ReplacementType replacementType;

			public ReplacementItem(int startIndex, int length, ReplacementType replacementType)
			{
				this.startIndex = startIndex;
				this.length = length;
				this.replacementType = replacementType;
			}

			public int StartIndex
			{
				get { return startIndex; }
			}

			public int Length
			{
				get { return length; }
			}

			public ReplacementType ReplacementType
			{
				get { return replacementType; }
			}
		}

		private enum ParseFilterState
		{
			WaitForAttrName,
			ReadAttributeName,
			ReadCondition,
			ReadAttributeValue
		}

		private enum ReplacementType
		{
			RoomMailbox,
			EquipmentMailbox,
			LinkedMailbox,
			PublicFolderMailbox,
			SystemMailbox
		}

		/// <summary>
		/// Maps each recognised msExchRecipientTypeDetails value to the class ProcessSearchResult
		/// adds. Several values can map to the same class.
		/// </summary>
		private static readonly Dictionary<long, string> recipientTypes2ObjectClasses = new Dictionary<long, string>
		{
			{ 16L, "adm-RoomMailbox" },
			{ 8589934592L, "adm-RoomMailbox" },
			{ 2199023255552L, "adm-RoomMailbox" },

			{ 32L, "adm-EquipmentMailbox" },
			{ 17179869184L, "adm-EquipmentMailbox" },

			{ 2L, "adm-LinkedMailbox" },
			
			{ 68719476736L, "adm-PublicFolderMailbox" },
			
			{ 8192L, "adm-SystemMailbox" },
			{ 16384L, "adm-SystemMailbox" },
			{ 8388608L, "adm-SystemMailbox" },
			{ 536870912L, "adm-SystemMailbox" },
			{ 549755813888L, "adm-SystemMailbox" },
			{ 4398046511104L, "adm-SystemMailbox" }
		};

		private static readonly string[] additionalProperties =
		{
			"msExchRecipientTypeDetails"
		};
	}
}
