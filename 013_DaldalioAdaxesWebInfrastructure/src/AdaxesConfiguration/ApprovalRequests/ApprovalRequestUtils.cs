/*
 * Prepares raw approval request description markup and splits it in two. A zero-width-space entity
 * is inserted after each ";" and before each backslash. The first additionalData element, closed
 * by an end tag or self-closing, is then cut out of the text. Both parts are returned, with null
 * for the extra part when no complete element is found.
 */
using System;
using System.Text.RegularExpressions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests
{
	public interface IApprovalRequestUtils
	{
		ApprovalRequestDescriptionXml ParseDescriptionXml(string rawDescriptionXml);
	}

	[ServiceRegistration(typeof(IApprovalRequestUtils))]
	public class ApprovalRequestUtils : IApprovalRequestUtils
	{
		private const string zeroWidthSpaceChar = "&#x200b;";
		private const string additionalDataStartTag = "<additionalData";
		private const string additionalDataEndTag = "</additionalData>";

		public ApprovalRequestDescriptionXml ParseDescriptionXml(string rawDescriptionXml)
		{
			// Null or empty input throws.
			ExceptionHelper.ThrowIfNullOrEmpty(rawDescriptionXml, "rawDescriptionXml");

			string descriptionXml = rawDescriptionXml;

			string additionalDataXml = null;

			// In case when DN contains symbol ";", then it is replaced by
			// symbols ";" and "&#x200b;"
			descriptionXml = Regex.Replace(descriptionXml, ";", ";" + zeroWidthSpaceChar);

			// All backslashes are prefixed with "&#x200b;"
			descriptionXml = Regex.Replace(descriptionXml, @"\\", zeroWidthSpaceChar + @"\");

			// Getting additional data
			int startTagIndex = descriptionXml.IndexOf
                (
                    additionalDataStartTag, 
                    StringComparison.OrdinalIgnoreCase
                );

			// The tag search ignores case and runs after the replacements, so the extracted
			// element also holds the inserted markers. For example, "a;b" becomes "a;&#x200b;b".
			if (startTagIndex != -1)
			{
				// The end tag is searched for from the start tag onward, so an earlier end tag is
				// ignored.
				int endTagIndex = descriptionXml.IndexOf
				(
                    additionalDataEndTag, 
                    startTagIndex,
                    StringComparison.OrdinalIgnoreCase
                );
				if (endTagIndex != -1)
				{
					// Moves past the 17-character end tag so the cut includes it: a start at 10
					// and an end tag at 30 give an end of 47.
					endTagIndex += additionalDataEndTag.Length;
				}
				else
				{
					// With no end tag, the first ">" after the start is taken as self-closing only
					// if "/" precedes it, as in "<additionalData x='1'/>".
					int tagCloseIndex = descriptionXml.IndexOf('>', startTagIndex);
					// The check for tagCloseIndex > 0 also rules out -1 when no ">" follows.
					if (tagCloseIndex > 0 && descriptionXml[tagCloseIndex - 1] == '/')
					{
						endTagIndex = tagCloseIndex + 1;
					}
				}

				// If neither form is found, the text is left whole and the additional data stays
				// null. Only the first occurrence is ever removed.
				if (endTagIndex != -1)
				{
				additionalDataXml = descriptionXml.Substring(
                    startTagIndex, 
                    endTagIndex - startTagIndex
                );

				descriptionXml = descriptionXml.Remove(
                    startTagIndex, 
                    endTagIndex - startTagIndex
                );
				}
			}

			ApprovalRequestDescriptionXml info = new ApprovalRequestDescriptionXml
			(
				descriptionXml, 
				additionalDataXml
			);

			return info;
		}
	}
}
