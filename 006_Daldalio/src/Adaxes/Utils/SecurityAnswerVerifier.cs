/*
 * Checks a user's answer to a security question. It expands value references in a stored answer
 * template against a directory object, then compares the result with the given answer without
 * regard to case.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Utils
{
    internal class SecurityAnswerVerifier
    {
        private readonly IAdmObject targetObject;

        public SecurityAnswerVerifier(IAdmObject targetObject)
        {
            this.targetObject = targetObject;
        }


        /// <summary>
        /// With no target object, aliases come from the plain attribute alias cache and values from
        /// a custom retriever. Otherwise aliases are resolved against the object's class in the
        /// service schema, and values are read from the object itself.
        /// </summary>
        public bool IsAnswerCorrect(string answerTemplate, string userAnswer)
        {
            IPropertyValueRetriever retriever;
            IPropertyAliasResolver aliasResolver;

            if (targetObject == null)
            {
                // Create from outside Adaxes Server executable.
                aliasResolver = new PlainPropertyAliasResolver(
                    AttributeAliasCache.Instance.GetAttributeAliases());
                retriever = new CustomPropertyValueRetriever();
            }
            else
            {
                aliasResolver = new SchemaBasedPropertyAliasResolver(
                    AdsiHelper.GetObjectClassName(targetObject),
                    ServiceDirectorySchemaProvider.Schema,
                    AttributeAliasCache.Instance.GetAttributeAliases());
                retriever = new AdmTopPropertyValueRetriever((IAdmTop)targetObject);
            }

            IPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector(
                ServiceDirectorySchemaProvider.Schema);

            ResolveValueReferenceContext context = new ResolveValueReferenceContext(
                aliasResolver, retriever, syntaxDetector);
            SingleValueReferenceResolver resolver = new SingleValueReferenceResolver(context, null, null, null);

            string answerProcessed = resolver.ResolveValueReference(answerTemplate);
            // This is an ordinal ignore-case comparison: "Blue" matches "blue" but " blue" does
            // not, and two nulls compare equal.
            return StringComparer.OrdinalIgnoreCase.Equals(answerProcessed, userAnswer);
        }
    }
}
