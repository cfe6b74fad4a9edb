namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi;

    /// <summary>
    /// Hold <see cref="AdmActivityScopeItem"/>-related helper logic.
    /// </summary>
    internal static class AdmActivityScopeItemHelper
    {
        /// <summary>
        /// Examines whether the given scope item is effective for the given object.
        /// </summary>
        /// <param name="scopeItem">
        /// The holder of <see cref="IAdmActivityScopeItem.Scope"/>.
        /// </param>
        /// <param name="targetObject">The object to test.</param>
        /// <param name="holderObjectType">
        /// The type of holder object of <paramref name="scopeItem"/>.
        /// </param>
        public static bool IsEffectiveFor(IAdmActivityScopeItem scopeItem,
            IAdmTop targetObject, string holderObjectType)
        {
            // Only targetObject is checked. A null scopeItem is passed straight to
            // ScopeItem.Create.
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            ScopeItem scope = ScopeItem.Create(scopeItem);
            IAdmObject target = (IAdmObject)targetObject;

            // Role scopes may refer to values of the requesting user. These are resolved against
            // the caller from the access token, and only when a client context and a token exist.
            // Otherwise the scope is tested unresolved.
            if (!string.IsNullOrEmpty(holderObjectType) &&
                StringComparer.OrdinalIgnoreCase.Equals(holderObjectType,
                ObjectSchemaClassNames.Adm_Role) &&
                target.ObjectInfo.ClientContext != null &&
                target.ObjectInfo.ClientContext.AccessToken != null)
            {
                IAdmObject admUser = target.ObjectInfo.ClientContext.AccessToken.GetUser();
                scope = scope.ResolveValueReferences(admUser);
            }

            // The check runs on the non-pipelined form of the target.
            return scope.IsInScope(target.AsNonPipelined());
        }
    }
}
