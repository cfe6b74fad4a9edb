/*
 * Extension helpers for the Azure AD connector built on the Microsoft Graph beta SDK. They adjust
 * Kiota request configurations, read change metadata from delta results, turn lambda expressions
 * into property names, fetch a latest delta link and convert task exceptions.
 * GetChangedPropertyNames reads the "changes" entry of an object's AdditionalData and splits each
 * path through AddChangedProperty and GetRootPropertyName. IsObjectBeingRestored builds on that
 * result. The GetLatestDeltaTokenUrl overloads build a delta URL, append a deltaToken=latest
 * parameter through AppendDeltaTokenLatestParam and return the response's delta link.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Graph;
    using Microsoft.Graph.Beta;
    using Microsoft.Graph.Beta.Groups;
    using Microsoft.Graph.Beta.Groups.Delta;
    using Microsoft.Graph.Beta.Models;
    using Microsoft.Graph.Beta.Users;
    using Microsoft.Graph.Beta.Users.Delta;
    using Microsoft.Kiota.Abstractions;
    using Microsoft.Kiota.Abstractions.Serialization;
    using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
    using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
    using Daldalio.Adaxes.Utils;
    using Task = System.Threading.Tasks.Task;

    internal static class AzureADExtensions
    {
        /// <summary>
        /// Registers the handler as a request option and returns the same configuration, so calls
        /// can be chained.
        /// </summary>
        public static RequestConfiguration<T> WithResponseHandler<T>(
            this RequestConfiguration<T> request, IResponseHandler responseHandler) where T : class, new()
        {
            request.Options.Add(new ResponseHandlerOption { ResponseHandler = responseHandler });
            return request;
        }

        public static RequestConfiguration<T> WithPreferMinimal<T>(this RequestConfiguration<T> request) where T : class, new()
        {
            // Assigning by key replaces any Prefer value already set rather than adding a second
            // one.
            request.Headers["Prefer"] = new[] { "return=minimal" };
            return request;
        }

        /// <summary>
        /// Maps each changed root property to its changed sub-paths, or to null when the whole
        /// property changed. For example, changes ["displayName", "address.city",
        /// "licenses[0].skuId"] give displayName: null, address: ["city"] and licenses:
        /// ["[0].skuId"]. With no "changes" entry, or one of an unknown shape, every selected
        /// property counts as wholly changed.
        /// </summary>
        public static IDictionary<string, IList<string>> GetChangedPropertyNames<T>(this T obj, string[] selectValue) where T : DirectoryObject
        {
            if (!((Entity)obj).AdditionalData.TryGetValue("changes", out var propsNode))
            {
                // Distinct is needed because ToDictionary throws on duplicate keys, and under this
                // comparer "mail" and "Mail" are duplicates.
                return selectValue.Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(i => i, _ => default(IList<string>), StringComparer.OrdinalIgnoreCase);
            }

            // The entry can arrive as an UntypedArray of nodes; elements that are not strings are
            // skipped.
            if (propsNode is UntypedArray propsArr)
            {
                var arrResult = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var node in propsArr.GetValue())
                {
                    if (node is UntypedString rawProp)
                    {
                        AddChangedProperty(rawProp.GetValue(), arrResult);
                    }
                }

                return arrResult;
            }

            // Also accepts a plain string array, for when AdditionalData holds already-converted
            // values.
            if (propsNode is string[] propsArray)
            {
                var arrResult = new Dictionary<string, IList<string>>(propsArray.Length, StringComparer.OrdinalIgnoreCase);
                foreach (var rawProp in propsArray)
                {
                    AddChangedProperty(rawProp, arrResult);
                }

                return arrResult;
            }

            return selectValue.Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(i => i, _ => default(IList<string>), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true only when DeletedDateTime is now null and the change map names the
        /// deletedDateTime property. Without a "changes" entry, the map is built from selectValue,
        /// so the result then depends only on whether that property was selected.
        /// </summary>
        public static bool IsObjectBeingRestored<T>(this T obj, string[] selectValue) where T : DirectoryObject
        {
            if (obj.DeletedDateTime != null)
            {
                return false;
            }

            var changes = obj.GetChangedPropertyNames(selectValue);
            var propName = ((Expression<Func<T, object>>)(objArg => ((DirectoryObject)objArg).DeletedDateTime)).ExtractPropertyName();
            // The map's comparer ignores case, so the casing of the extracted name does not affect
            // the lookup.
            return changes.ContainsKey(propName);
        }

        public static string ExtractPropertyName<T>(this Expression<Func<T, object>> expression)
        {
            ExceptionHelper.ThrowIfNull(expression, nameof(expression));

            // A null result signals failure and comes with an error text, which becomes the
            // ArgumentException message.
            string memberName = ExpressionExtractHelper.ExtractMembers(expression, out string error);
            if (memberName == null)
            {
                throw new ArgumentException(error, nameof(expression));
            }

            var pathLength = memberName.Length;

            // The assertion runs only in debug builds; release builds return an empty name
            // unchecked.
            Debug.Assert(pathLength > 0, $"projection can't be empty");
            return memberName;
        }

        /// <summary>
        /// The helper returns the member names joined by commas. An empty string yields null, not
        /// an empty sequence, so callers must check for null. With checkUnique, names that differ
        /// only in case collapse to the first one.
        /// </summary>
        public static IEnumerable<string> ExtractPropertyNames<T>(this Expression<Func<T, object>> expression, bool checkUnique = false)
        {
            ExceptionHelper.ThrowIfNull(expression, nameof(expression));

            string memberNames = ExpressionExtractHelper.ExtractMembers(expression, out string error);
            if (memberNames == null)
            {
                throw new ArgumentException(error, nameof(expression));
            }

            if (memberNames.Length == 0)
            {
                return null;
            }

            var names = memberNames.Split(',');

            return checkUnique ? names.Distinct(StringComparer.OrdinalIgnoreCase) : names;
        }

        /// <summary>
        /// Blocks the calling thread until the task ends. GetAwaiter().GetResult() rethrows the
        /// task's own exception rather than an AggregateException.
        /// </summary>
        public static TResult ExecuteSync<TResult>(this Task<TResult> task)
        {
            return task.GetAwaiter().GetResult();
        }

        public static void ExecuteSync(this Task task)
        {
            task.GetAwaiter().GetResult();
        }

        public static async Task<string> GetLatestDeltaTokenUrl(this UsersRequestBuilder users, string[] select, CancellationToken cancellationToken)
        {
            // The request builder is used only to produce a URI that carries the $select
            // projection. The GET itself goes to the modified URL through WithUrl.
            var uriString = users.Delta
                .ToGetRequestInformation(r =>
                {
                    r.QueryParameters.Select = select;
                })
                .URI;

            var urlWithParam = AppendDeltaTokenLatestParam(uriString);

            var result = await users.Delta
                .WithUrl(urlWithParam)
                .GetAsDeltaGetResponseAsync(cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // Only the delta link is read from this first response; the returned page of objects
            // is not used.
            return result.OdataDeltaLink;
        }

        public static async Task<string> GetLatestDeltaTokenUrl(this GroupsRequestBuilder groups, string[] select, CancellationToken cancellationToken)
        {
            var uriString = groups.Delta
                .ToGetRequestInformation(r =>
                {
                    r.QueryParameters.Select = select;
                })
                .URI;

            var urlWithParam = AppendDeltaTokenLatestParam(uriString);

            var result = await groups.Delta
                .WithUrl(urlWithParam)
                .GetAsDeltaGetResponseAsync(cancellationToken: cancellationToken);

            return result.OdataDeltaLink;
        }

        public static string GetMediaEtagData(this Entity obj)
        {
            if (!obj.AdditionalData.TryGetValue("@odata.mediaEtag", out var val))
            {
                return null;
            }

            if (val is string valStr)
            {
                return valStr;
            }

            return val is UntypedNode untyped && untyped.TryGetValue(out string result) ? result : null;
        }

        /// <summary>
        /// Returns false with a null result both when the key is missing and when the stored value
        /// is not an UntypedNode.
        /// </summary>
        public static bool TryGetAdditionalProperty(this DirectoryObject azureADObj, string property, out UntypedNode result)
        {
            result = null;
            if (!azureADObj.AdditionalData.TryGetValue(property, out var item))
            {
                return false;
            }

            var node = item as UntypedNode;
            if (node == null)
            {
                return false;
            }

            result = node;
            return true;
        }

        public static bool TryGetAdditionalProperty(this DirectoryObject azureADObj, string property, out string result)
        {
            result = null;
            // Succeeds only when the node exists and its TryGetValue produces a string.
            return azureADObj.TryGetAdditionalProperty(property, out UntypedNode node) && node.TryGetValue(out result);
        }

        /// <summary>
        /// A group counts as Microsoft 365 when any GroupTypes entry equals "Unified", ignoring
        /// case. Null GroupTypes gives false.
        /// </summary>
        public static bool IsM365Group(this Group group)
        {
            if (group.GroupTypes == null)
            {
                return false;
            }

            return group.GroupTypes.Any(groupType => StringComparer.OrdinalIgnoreCase.Equals(groupType, "Unified"));
        }

        public static async Task<T> ToComException<T>(this Task<T> task)
        {
            try
            {
                // Awaiting rethrows the task's original exception. Every exception, cancellation
                // included, is converted by AzureADExceptionHelper.
                return await task;
            }
            catch (Exception ex)
            {
                throw AzureADExceptionHelper.ToComException(ex);
            }
        }

        public static async Task ToComException(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                throw AzureADExceptionHelper.ToComException(ex);
            }
        }

        /// <summary>
        /// Passes the object, its Azure property list and the binder to the helper along with the
        /// caught exception.
        /// </summary>
        public static async Task<T> HandleUpdateObjectException<T>(this Task<T> task, T obj, IList<string> azureProperties, AzureADPropertyBinder<T> propertyBinder) where T : DirectoryObject
        {
            try
            {
                return await task;
            }
            catch (Exception ex)
            {
                throw AzureADExceptionHelper.HandleUpdateObjectException(obj, ex, azureProperties, propertyBinder);
            }
        }

        /// <summary>
        /// A bare name sets its entry to null, meaning the whole property changed, and replaces any
        /// sub-paths collected for it. Later sub-paths for that key are then dropped by the
        /// null-conditional Add. So both ["address.city", "address"] and ["address",
        /// "address.city"] give address: null.
        /// </summary>
        private static void AddChangedProperty(string input, Dictionary<string, IList<string>> resultMap)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            var prop = GetRootPropertyName(input, out var relativePath);

            if (string.IsNullOrEmpty(relativePath))
            {
                resultMap[prop] = null;
                return;
            }

            if (!resultMap.TryGetValue(prop, out IList<string> relativeProperties))
            {
                relativeProperties = new List<string>();
                resultMap.Add(prop, relativeProperties);
            }

            relativeProperties?.Add(relativePath);
        }

        /// <summary>
        /// Splits at the first '.' or '['. The dot is removed from the relative path but the
        /// bracket is kept: "a.b[1]" gives "a" and "b[1]", and "x[0].y" gives "x" and "[0].y".
        /// Without a separator the whole input is the root and relativePath is null.
        /// </summary>
        private static string GetRootPropertyName(string propPath, out string relativePath)
        {
            for (var i = 0; i < propPath.Length; i++)
            {
                var c = propPath[i];
                if (c == '.')
                {
                    relativePath = propPath.Substring(i + 1);
                    return propPath.Substring(0, i);
                }
                if (c == '[')
                {
                    relativePath = propPath.Substring(i);
                    return propPath.Substring(0, i);
                }
            }

            relativePath = null;
            return propPath;
        }

        private static string AppendDeltaTokenLatestParam(Uri requestUri)
        {
            var ub = new UriBuilder(requestUri);
            // The query read from UriBuilder starts with '?', which is stripped so the query
            // assigned back does not end up with a second '?'.
            var queryBuilder = new StringBuilder(ub.Query.StartsWith("?", StringComparison.Ordinal) ? ub.Query.Substring(1) : ub.Query);
            if (queryBuilder.Length != 0)
            {
                queryBuilder.Append("&");
            }

            // EscapeDataString turns '$' into "%24". So a query "?a=1" becomes
            // "a=1&%24deltaToken=latest", and an empty query becomes "%24deltaToken=latest" with
            // no leading '&'.
            queryBuilder.Append(Uri.EscapeDataString("$deltaToken"));
            queryBuilder.Append("=latest");
            ub.Query = queryBuilder.ToString();
            return ub.ToString();
        }
    }
}
