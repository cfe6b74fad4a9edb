using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.Utils
{
	/// <summary>
	/// Helper class for working with property patterns.
	/// </summary>
	internal static class PropertyPatternHelper
	{
		#region Public methods

		/// <summary>
		/// Gets the <see cref="PropertyPatternItemInfo"/> for the property with the specified <paramref name="propertyName"/>
		/// from the <paramref name="targetObject"/>.
		/// </summary>
		/// <param name="targetObject">The object to get the property pattern for.</param>
		/// <param name="propertyName">
		/// The name of the property for which the property pattern should be retrieved.
		/// </param>
		/// <param name="context">The <see cref="IHttpContext"/> of the current HTTP request.</param>
		/// <param name="operationType">The <see cref="OperationType"/> of the object.</param>
		/// <returns>
		/// A <see cref="PropertyPatternItemInfo"/> instance representing a property pattern for
		/// the specified <paramref name="propertyName"/> or null if such does not exist
		/// otherwise.
		/// </returns>
		public static PropertyPatternItemInfo GetPropertyPattern(IAdmTop targetObject, string propertyName,
			 IHttpContext context, OperationType operationType)
		{
			// The cast requires the nearest service to implement IAdmService2; otherwise it throws
			// InvalidCastException.
			IAdmService2 service = (IAdmService2)AdaxesServiceFactory.Instance.GetNearestService(context);
			IAdmPropertyPatternInfo[] foundPatterns =
				 AdsiConvert.ToArray<IAdmPropertyPatternInfo>(service.GetConfigurationQueries().GetEffectivePropertyPatterns(targetObject));

			PropertyPatternItemInfo suggestedItem = null;

			// All effective patterns are scanned; the first matching item creates the result and
			// later matches are merged into it.
			foreach (IAdmPropertyPatternInfo patternInfo in foundPatterns)
			{
				string patternFullName = patternInfo.FullName;
				foreach (IAdmPropertyPatternItemInfo patternItem in patternInfo.Items)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(patternItem.PropertyName, propertyName))
					{
						if (suggestedItem == null)
						{
							// For operation types other than Create or Edit, no item is created,
							// so later matches are also skipped and the result stays null.
							switch (operationType)
							{
								case OperationType.Create:
									suggestedItem = PropertyPatternItemInfo.CreateForCreator(patternItem, false, patternFullName);
									break;
								case OperationType.Edit:
									suggestedItem = PropertyPatternItemInfo.CreateForEditor(patternItem, false, patternFullName);
									break;
							}
						}
						else
						{
							suggestedItem.Merge(patternItem, patternFullName);
						}
					}
				}
			}

			return suggestedItem;
		}

		#endregion
	}
}
