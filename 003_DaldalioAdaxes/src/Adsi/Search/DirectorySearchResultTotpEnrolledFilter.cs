/*
 * Passes search results whose adm-TotpEnrollmentInfo attribute is loaded and holds at least one
 * value. It first rejects a null result with an exception, then checks that the attribute is
 * present, then checks that the value list is not null or empty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Search
{
	[Serializable]
	public class DirectorySearchResultTotpEnrolledFilter : DirectorySearchResultFilter
	{
		public override string[] RequiredAttributes
		{
			// Builds a fresh one-element array on each read.
			get { return new[] { totpEnrollmentInfoPropertyName }; }
		}

		public override bool IsMatch(AdmSearchResult searchResult)
		{
			ExceptionHelper.ThrowIfNull(searchResult, nameof(searchResult));

			// A result lacking the attribute is treated as not enrolled, so it fails instead of
			// passing by default.
			if(!IsRequiredAttributesLoaded(searchResult))
			{
				return false;
			}

			return IsTotpEnrolled(searchResult);
		}

		private bool IsRequiredAttributesLoaded(AdmSearchResult searchResult)
		{
			foreach(string attributeName in RequiredAttributes)
			{
				if(!searchResult.ContainsProperty(attributeName))
				{
					return false;
				}
			}

			return true;
		}

		private static bool IsTotpEnrolled(AdmSearchResult searchResult)
		{
			// The content of the values is not examined. Any non-empty value list counts as
			// enrolled.
			return !AdmSearchResult.ExtractValues(searchResult, totpEnrollmentInfoPropertyName).IsNullOrEmpty();
		}

		private const string totpEnrollmentInfoPropertyName = "adm-TotpEnrollmentInfo";
	}
}
