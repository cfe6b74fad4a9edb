/*
 * Resolves value-reference expressions to strings, either against a given directory object wrapper
 * or, through the ResolveOnAuthUser overloads, against the authenticated user. Each family has
 * four overloads: a plain one, one taking ResolveValueReferenceOptions, one with an out array of
 * invalid references, and one with both.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
    public interface IValueReferenceUtils
    {
        string Resolve(string expression, IAdmTopWrapper admObject);

        string Resolve(string expression, IAdmTopWrapper admObject, ResolveValueReferenceOptions options);

        string Resolve(string expression, IAdmTopWrapper admObject,
            out string[] invalidValueReferences);

        string Resolve(string expression, IAdmTopWrapper admObject,
            out string[] invalidValueReferences, ResolveValueReferenceOptions options);

        string ResolveOnAuthUser(string expression);

        string ResolveOnAuthUser(string expression, ResolveValueReferenceOptions options);

        string ResolveOnAuthUser(string expression,
            out string[] invalidValueReferences);

        string ResolveOnAuthUser(string expression,
            out string[] invalidValueReferences, ResolveValueReferenceOptions options);
    }
}
