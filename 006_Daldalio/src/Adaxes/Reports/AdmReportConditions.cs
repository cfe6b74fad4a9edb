using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils.ValueReferences;


namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Implements <see cref="IAdmReportConditions"/>.
    /// </summary>
    [ComVisible(true)] // To make interface public in com, otherwise csc compiler issues warning CS0561
    public class AdmReportConditions
        : AdmMarshalByRefObject, IAdmReportConditions, ICloneable
    {
        // It is supposed to belong to (object, property), e.g. (report,
        // addWhenConditions), thereby user can decide to include |
        // exclude these conditions
        private bool exclude = true;
        private ADM_LOGICALOPERATION_ENUM
            logicalOperator = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;
        private IAdmConditionSet[] conditions;

        private readonly string holderId;
        private ClientContext clientContext;
        private bool pipelined;

        public AdmReportConditions(string holderId, ClientContext clientContext, bool pipelined)
        {
            this.holderId = holderId;
            this.clientContext = clientContext;
            this.pipelined = pipelined;
        }

        #region IAdmReportConditions Members

        /// <summary>
        /// If the Exclude property is true, then matched items will be excluded.
        /// If it is false, only items which satisfy the conditions will be
        /// included (this behavior can be overrided by using the exclude/include operators
        /// in condition sets). Its value is implemented to be owned by a report ("object") property
        /// ("property"), thereby one can exclude these conditions when report is saved (?).
        /// </summary>
        public bool Exclude
        {
            get { return this.exclude; }
            set { this.exclude = value; }
        }

        /// <summary>
        /// Gets a value indicating how multiple condition sets inside this object are combined.
        /// </summary>
        public ADM_LOGICALOPERATION_ENUM LogicalOperator
        {
            get { return this.logicalOperator; }
            set { this.logicalOperator = value; }
        }

        /// <summary>
        /// Gets the set of condition sets for this object.
        /// </summary>
        public IAdmConditionSet[] Conditions
        {
            get { return this.conditions; }
            set { this.conditions = value; }
        }

        /// <summary>
        /// Instantiates an object that implements IAdmConditionSet interface.
        /// </summary>
        public IAdmConditionSet CreateConditionSet()
        {
            // pipelined and clientContext from report, not condition set
            return new Adsi.AdmConditionSet(this.holderId, this.clientContext, this.pipelined);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies only references, so the condition sets below are replaced
            // with clones; otherwise the clone would share mutable sets with this object.
            AdmReportConditions result = (AdmReportConditions)MemberwiseClone(false);

            IAdmConditionSet[] conds = result.Conditions;
            if (conds?.Length > 0)
            {
                var clonedConds = new List<IAdmConditionSet>();
                foreach (IAdmConditionSet cond in result.Conditions)
                {
                    // A null or empty set has nothing to be changed later, so the same reference
                    // is kept instead of being cloned.
                    if (cond?.Conditions == null || cond.Conditions.Length == 0)
                    {
                        clonedConds.Add(cond);
                    }
                    else
                    {
                        var cloneable = cond as ICloneable;
                        // A set that holds conditions but cannot be cloned would stay shared with
                        // the original, so it is rejected rather than copied by reference.
                        if (cloneable == null)
                            throw new InvalidCastException(
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    ReportStrings.ErrorCantCastConditionSetTemplate,
                                    typeof(ICloneable)));
                        clonedConds.Add((IAdmConditionSet)cloneable.Clone());
                    }
                }
                // The array is only swapped when the original had at least one set; a null or
                // empty array stays as the memberwise copy left it.
                result.Conditions = clonedConds.ToArray();
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Resolves value references in the given report conditions.
        /// </summary>
        /// <param name="conditions">
        /// Report conditions which can contain valuereferences. It is not modified by this
        /// method.
        /// </param>
        /// <param name="args"></param>
        /// <param name="warnings"> Receives warnings. </param>
        /// <returns> Returns new report conditions. </returns>
        internal static IAdmReportConditions ResolveValueReferences(
            IAdmReportConditions conditions,
            IAdmReportArguments args,
            out string[] warnings)
        {
            // Stays null unless some condition reports a warning, so callers must handle null
            // rather than an empty array.
            warnings = null;

            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // cannot resolve valuereferences
            if (args.Recipient == null)
            {
                // Without a recipient there is nothing to resolve against, so the input is
                // returned as is, even when it is null.
                return conditions;
            }

            if (conditions == null)
            {
                return null;
            }

            IAdmConditionSet[] conditionsArray = conditions.Conditions;
            if (conditionsArray == null || conditionsArray.Length == 0)
            {
                return conditions;
            }

            // Resolving changes conditions in place, so a clone is needed to keep the caller's
            // object unchanged.
            if (!(conditions is ICloneable cloneable))
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ReportStrings.ErrorCantCastIncludeConditionTemplate,
                        typeof(ICloneable)));
            }

            var result = (IAdmReportConditions)cloneable.Clone();

            // assume a condition set can contain the same condition for multiple times, so
            // we don't use Dictionary<IAdmCondition, int> here
            var warnedConditions = new List<string>();

            // This walks the clone, whose non-empty sets are themselves clones, so the resolve
            // calls below never touch the caller's conditions.
            foreach (IAdmConditionSet conditionSet in result.Conditions)
            {
                if (conditionSet != null &&
                    conditionSet.Conditions != null &&
                    conditionSet.Conditions.Length != 0)
                {
                    foreach (IAdmCondition condition in conditionSet.Conditions)
                    {
                        var curValHolder = condition as IValueReferenceHolder;
                        if (curValHolder != null)
                        {
                            // A new context is built for each condition, so nothing retrieved is
                            // shared between conditions.
                            var valueReferenceContext =
                                new ResolveReportValueReferenceContext(args);
#pragma warning disable S2234, S3236
                            curValHolder.ResolveContainedValueReferences(
                                args.Recipient,
                                valueReferenceContext.ValueRetriever,
                                out var currentWarnings);
#pragma warning restore S2234, S3236
                            if (currentWarnings != null && currentWarnings.Length > 0)
                            {
                                // Warnings are appended, not merged, so repeated conditions can
                                // give repeated warnings.
                                warnedConditions.AddRange(currentWarnings);
                            }
                        }
                    }
                }
            }

            if (warnedConditions.Count > 0)
            {
                warnings = warnedConditions.ToArray();
            }

            return result;
        }
    }
}
