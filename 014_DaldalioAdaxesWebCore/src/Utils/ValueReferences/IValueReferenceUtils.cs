using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;

using System;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences
{
    /// <summary>
    /// Utilities for processing <c>value references</c>.
    /// </summary>
    public interface IValueReferenceUtils
    {
        /// <summary>
        /// Resolves all <c>value references</c> in an expression assuming
        /// <see cref="ValueReferenceType.Text"/> as a type of the <c>value references</c>'
        /// values.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="propertyName">The name of the directory property to which the expression
        /// is a value.</param>
        /// <returns>The resolved expression.</returns>
        string Resolve(string expression, IDirectoryObject admObject, string propertyName);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression assuming
        /// <see cref="ValueReferenceType.Text"/> as a type of the <c>value references</c>'
        /// values.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="propertyName">The name of the directory property to which the expression
        /// is a value.</param>
        /// <param name="options">The resolve options.</param>
        /// <returns>The resolved expression.</returns>
        string Resolve(string expression, IDirectoryObject admObject, string propertyName, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="propertyName">The name of the directory property to which the expression
        /// is a value.</param>
        /// <param name="resultType">The type of the result value.</param>
        /// <param name="options">The resolve options.</param>
        /// <returns>
        /// The resolved expression if<paramref name="resultType"/> is <see
        /// cref="DirectoryValueType.String"/> or <see cref="DirectoryValueType.DateTime"/>.
        /// </returns>
        object Resolve(string expression, IDirectoryObject admObject, string propertyName, DirectoryValueType resultType, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression assuming
        /// <see cref="ValueReferenceType.Text"/> as a type of the <c>value references</c>'
        /// values.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="propertyName">The name of the directory property to which the expression
        /// is a value.</param>
        /// <param name="invalidValueReferences">
        /// List of invalid <c>value references</c>.
        /// </param>
        /// <returns>The resolved expression.</returns>
        string Resolve(string expression, IDirectoryObject admObject, string propertyName, out string[] invalidValueReferences);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression assuming
        /// <see cref="ValueReferenceType.Text"/> as a type of the <c>value references</c>'
        /// values.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="propertyName">The name of the directory property to which the expression
        /// is a value.</param>
        /// <param name="invalidValueReferences">
        /// List of invalid <c>value references</c>.
        /// </param>
        /// <param name="options">The resolve options.</param>
        /// <returns>The resolved expression.</returns>
        string Resolve(string expression, IDirectoryObject admObject, string propertyName, out string[] invalidValueReferences, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves all <c>value references</c> in a given expression.
        /// </summary>
        /// <param name="parameters">Parameters passed as a request.</param>
        /// <returns>
        /// The resolved expression if the result type is <see
        /// cref="DirectoryValueType.String"/> or <see cref="DirectoryValueType.DateTime"/>. If
        /// the result type is <see cref="DirectoryValueType.DN"/> returns either
        /// the resolved <see cref="string"/> or a <see cref="DN"/> instance depending on the
        /// <see cref="ResolveValueReferencesParams.ResultType"/> value specified in
        /// <paramref name="parameters"/>.
        /// </returns>
        object Resolve(ResolveValueReferencesParams parameters);

        /// <summary>
        /// Resolves all <c>value references</c> in a given <paramref name="criteria"/> for
        /// a directory object.
        /// </summary>
        /// <param name="criteria">The criteria to resolve.</param>
        /// <param name="admObject">
        /// The directory object for which the criteria will be resolved.
        /// </param>
        /// <param name="warnings">The list of warnings collected while resolving.</param>
        /// <returns>
        /// The resolved <see cref="Criteria" />, or <c>null</c> if
        /// <paramref name="criteria"/> is <c>null</c>, <see cref="BoundCriteria.ValueReference"/>
        /// in <paramref name="criteria"/> is <c>null</c> or empty, or if the resolved
        /// expression is an empty string.
        /// </returns>
        Criteria Resolve(Criteria criteria, IDirectoryObject admObject, out string[] warnings);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression and creates a DN from it' value.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="admObject">The directory object for which the expression will be
        /// resolved.</param>
        /// <param name="options">The resolve options.</param>
        DN ResolveDN(string expression, IDirectoryObject admObject, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression for the authenticated user.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        string ResolveOnAuthUser(string expression);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression for the authenticated user.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="options">The resolve options.</param>
        string ResolveOnAuthUser(string expression, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression for the authenticated user.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="invalidValueReferences">
        /// List of invalid <c>value references</c>.
        /// </param>
        string ResolveOnAuthUser(string expression, out string[] invalidValueReferences);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression for the authenticated user.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="invalidValueReferences">
        /// List of invalid <c>value references</c>.
        /// </param>
        /// <param name="options">The resolve options.</param>
        string ResolveOnAuthUser(string expression, out string[] invalidValueReferences, ResolveValueReferenceOptions options);

        /// <summary>
        /// Resolves a provided <paramref name="input"/> on the authenticated user for the
        /// <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="input">The input to resolve.</param>
        /// <param name="propertyName">Property that will be used to resolve the input.</param>
        /// <returns>The resolved input.</returns>
        DirectoryValueDto ResolveOnAuthUser(DirectoryValueDto input, string propertyName);

        /// <summary>
        /// Resolves all <c>value references</c> in a given <paramref name="criteria"/> for
        /// the currently authenticated directory user.
        /// </summary>
        /// <param name="criteria">
        /// The criteria to resolve.
        /// </param>
        /// <param name="warnings">The list of warnings collected while resolving.</param>
        /// <returns>
        /// The resolved <see cref="Criteria" />, or <c>null</c> if
        /// <paramref name="criteria"/> is <c>null</c>, <see cref="BoundCriteria.ValueReference"/>
        /// in <paramref name="criteria"/> is <c>null</c> or empty, or if the resolved
        /// expression is an empty string.
        /// </returns>
        Criteria ResolveOnAuthUser(Criteria criteria, out string[] warnings);

        /// <summary>
        /// Resolves all <c>value references</c> in an expression for the currently authenticated
        /// directory user and creates a DN from it' value.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <param name="options">The resolve options.</param>
        DN ResolveDNOnAuthUser(string expression, ResolveValueReferenceOptions options);
    }

    /// <summary>
    /// Specifies resolve options used by a <see cref="IValueReferenceUtils"/>.
    /// </summary>
    [Flags]
    public enum ResolveValueReferenceOptions
    {
        /// <summary>
        /// No additional resolve options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Throw an <see cref="Core.Exceptions.RestException"/> if the resolve result is an empty
        /// string.
        /// </summary>
        ThrowIfEmptyResult = 1
    }
}
