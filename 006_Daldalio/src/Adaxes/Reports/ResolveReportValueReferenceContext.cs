/*
 * Builds the context that resolves value references in a report's recipient or filter text, such
 * as LDAP or PowerShell filters. Each constructor gives the base Init three parts: an alias
 * resolver built from the report recipient, a retriever that reads values through the report
 * arguments, and a syntax detector. The detector checks report parameters first and falls back to
 * the service directory schema for ordinary property names. CreateForPowerShell also adds a
 * PowerShell escaping formatter.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Schema.Syntaxes;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;


namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Allows resolve value references in reports recipient or filter (LDAP or PowerShell).
    /// </summary>
    class ResolveReportValueReferenceContext : ResolveValueReferenceContext
    {
        /// <summary>
        /// The recipient is passed on only when it is an IAdmObject; otherwise the alias resolver
        /// is created from null.
        /// </summary>
        public ResolveReportValueReferenceContext(IAdmReportArguments args)
        {
            base.Init(
                PropertyListAliasResolver.Create(args.Recipient as IAdmObject),
                new ReportReferencesValueRetriever(args),
                CreateSyntaxDetector(args));
        }

        /// <summary>
        /// As the default constructor, but report parameters give their values as text for
        /// <paramref name="valueTarget"/>.
        /// </summary>
        public ResolveReportValueReferenceContext(IAdmReportArguments args, Interop.Adsi.ADM_VALUETARGET_ENUM valueTarget)
            : this(args, PropertyListAliasResolver.Create(args.Recipient as IAdmObject),
                new ReportReferencesValueRetriever(args, valueTarget))
        {
        }

        /// <summary>
        /// Callers supply their own alias resolver and value retriever, and only the syntax
        /// detector is still derived from the arguments.
        /// </summary>
        public ResolveReportValueReferenceContext(IAdmReportArguments args,
            IPropertyAliasResolver aliasResolver, IPropertyValueRetriever valueRetriever)
        {
            base.Init(aliasResolver, valueRetriever, CreateSyntaxDetector(args));
        }

        public static ResolveReportValueReferenceContext CreateForPowerShell(IAdmReportArguments args)
        {
            var valueRetriever = new ReportReferencesValueRetriever(args);

            // Uses the same parts as the default constructor. The object initializer then sets
            // ValueFormatter, so resolved values are escaped for PowerShell.
            return new ResolveReportValueReferenceContext(
                args, PropertyListAliasResolver.Create(args.Recipient as IAdmObject), valueRetriever)
            {
                ValueFormatter = EscapeValuePropertyValueFormatter.ForPowerShell
            };
        }

        static IPropertySyntaxDetector CreateSyntaxDetector(IAdmReportArguments args)
        {
            return new ReportValueReferenceSyntaxDetector(args);
        }

        public class ReportValueReferenceSyntaxDetector : ServiceSchemaPropertySyntaxDetector
        {
            private readonly IAdmReportArguments reportArguments;

            public ReportValueReferenceSyntaxDetector(IAdmReportArguments reportArguments)
                : base(Directory.Schema.ServiceDirectorySchemaProvider.Schema)
            {
                // Guards the field that every DetectSyntax call uses for parameter lookups.
                if (reportArguments == null)
                    throw new ArgumentNullException("reportArguments");
                this.reportArguments = reportArguments;
            }

            public override Syntax DetectSyntax(string name)
            {
                // Only names with the "param-" prefix, matched case-insensitively, are looked up
                // as report parameters. "Param-StartDate" qualifies, while "department" goes
                // straight to the schema.
                if (!string.IsNullOrEmpty(name) && name.StartsWith("param-", StringComparison.OrdinalIgnoreCase))
                {
                    IAdmReportParameter parameter = this.reportArguments.GetParameter(name);
                    if (parameter != null)
                    {
                        // Text, integer, user-defined, list and check parameters resolve as
                        // strings, and date-time resolves as a date. A directory object gets a DN
                        // syntax created anew on each call. Any other type, or a name with no
                        // matching parameter, falls through to the schema lookup below.
                        switch (parameter.Type)
                        {
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_INTEGER:
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_USERDEFINED:
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
                                return Syntax.String;
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
                                return Syntax.Date;
                            case Interop.Adsi.Parameters.ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
                                return new DNSyntax(SyntaxType.DN, ServiceContext.Instance);
                        }
                    }
                }
                return base.DetectSyntax(name);
            }
        }
    }
}
