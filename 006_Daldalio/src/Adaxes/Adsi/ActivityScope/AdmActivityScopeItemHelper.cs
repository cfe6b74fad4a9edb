/*
 * Checks whether a target object falls within one scope item by converting the item to a ScopeItem
 * and testing the target's non-pipelined form with the default context.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	internal static class AdmActivityScopeItemHelper
	{
		public static bool IsEffectiveFor(
			IAdmActivityScopeItem scopeItem, 
			IAdmTop targetObject,
			String holderObjectType)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			ScopeItem converted = ScopeItem.Create(scopeItem);
			IAdmObject targetAdmObject = (IAdmObject)targetObject;
			// For holders of type adm-Role, ignoring case, value references are first resolved
			// against the user of the target's access token when one is present.
			if (!String.IsNullOrEmpty(holderObjectType) &&
				StringComparer.OrdinalIgnoreCase.Equals(holderObjectType, "adm-Role") &&
				targetAdmObject.ObjectInfo.ClientContext != null &&
				targetAdmObject.ObjectInfo.ClientContext.AccessToken != null)
			{
				IAdmObject authUser = targetAdmObject.ObjectInfo.ClientContext.AccessToken.GetUser();
				converted = converted.ResolveValueReferences(authUser);
			}

			return converted.IsInScope(targetAdmObject.AsNonPipelined(), ActivityScopeCalculationContext.Default);
		}
	}
}
