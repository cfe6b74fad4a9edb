using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	///  Represents a set of conditions
	///  that must be met by an object returned from within the report.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportIncludeObjectConditions : AdmMarshalByRefObject, IAdmReportIncludeObjectConditions, ICloneable
	{
		/// <summary>
		/// Null until assigned; Clone and ResolveValueReferences both treat null and an empty array
		/// as no condition sets and leave them as they are.
		/// </summary>
		private IAdmConditionSet[] conditions = null;
		private ClientContext clientContext;
		private bool pipelined;
		private bool exclude = true;

		private ADM_LOGICALOPERATION_ENUM logicalOperator =
			ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR;

		/// <summary>
		/// Initializes the new instance
		/// </summary>
		public AdmReportIncludeObjectConditions(ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
		}

		/// <summary>
		/// Specifies whether the conditions should define excluded or included objects. Set to <b>True</b> to use the specified conditions to exclude objects. Set to <b>False</b> to use the specified conditions to include objects.
		/// Default is <b>True</b>.
		/// </summary>
		public bool Exclude
		{
			get
			{
				return exclude;
			}
			set
			{
				exclude = value;
			}
		}

		/// <summary>
		/// Specifies the logical operation used to combine all the condition sets defined.
		/// Possible values are specified by <see cref="Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM"/> enumeration.
		/// Default is <b>ADM_LOGICALOPERATION_ENUM.ADM_LOGICAL_OPERATION_OR</b>.
		/// </summary>
		/// <seealso cref="ADM_LOGICALOPERATION_ENUM"/>
		public ADM_LOGICALOPERATION_ENUM ConditionSetLogicalOperator
		{
			get
			{
				return logicalOperator;
			}
			set
			{
				logicalOperator = value;
			}
		}

		/// <summary>
		/// Gets or sets an array of condition sets
		/// that must be met by an object returned from within the report.
		/// A null or empty Conditions array is equivalent to no condition sets defined.
		/// </summary>
		public IAdmConditionSet[] Conditions
		{
			get
			{
				return conditions;
			}
			set
			{
				conditions = value;
			}
		}

		/// <summary>
		/// Creates and initializes a new instance of the <see cref="IAdmConditionSet"/> which can be used
		/// in the Conditions array.
		/// </summary>
		public IAdmConditionSet CreateConditionSet()
		{
			return new Daldalio.Adaxes.Adsi.AdmConditionSet(clientContext, pipelined);
		}

		/// <summary>
		/// Copies conditions. Empty condition sets are copied by reference.
		/// </summary>
		public object Clone()
		{
			// MemberwiseClone copies the array reference, so without the rebuild below the copy
			// and this instance would share the same condition sets.
			AdmReportIncludeObjectConditions conditions = (AdmReportIncludeObjectConditions)MemberwiseClone(false);

			if (conditions.Conditions != null && conditions.Conditions.Length != 0)
			{
				List<IAdmConditionSet> conditionSets = new List<IAdmConditionSet>();
				foreach (IAdmConditionSet conditionSet in conditions.Conditions)
				{
					// Null or empty sets go into the new array by reference rather than cloned;
					// the copy keeps the same position and count as the source.
					if (conditionSet == null || conditionSet.Conditions == null || conditionSet.Conditions.Length == 0)
					{
						conditionSets.Add(conditionSet);
						continue;
					}

					// A non-empty set that is not ICloneable stops the whole copy with
					// InvalidCastException instead of being shared by reference.
					ICloneable cloneableConditionSet = conditionSet as ICloneable;
					if (cloneableConditionSet == null)
					{
						throw new InvalidCastException(
							String.Format(
								(CultureInfo)CultureInfo.CurrentCulture,
								Daldalio.Adaxes.Adsi.Resources.ReportStrings.ErrorCantCastConditionSetTemplate,
								typeof(ICloneable)));
					}

					conditionSets.Add((IAdmConditionSet)cloneableConditionSet.Clone());
				}

				conditions.Conditions = conditionSets.ToArray();
			}

			return conditions;
		}

		internal static IAdmReportIncludeObjectConditions ResolveValueReferences(IAdmReportIncludeObjectConditions conditions, IAdmReportArguments args, out string[] warnings)
		{
			warnings = null;
			// A null args throws even when conditions is null, so this check comes before every
			// early return.
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			// With no recipient there is nothing to resolve against, so the input is returned as
			// is, not cloned.
			if (args.Recipient == null)
			{
				return conditions;
			}

			if (conditions == null)
			{
				return null;
			}

			IAdmConditionSet[] conditionSets = conditions.Conditions;
			if (conditionSets == null || conditionSets.Length == 0)
			{
				return conditions;
			}

			ICloneable cloneableConditions = conditions as ICloneable;
			if (cloneableConditions == null)
			{
				throw new InvalidCastException(
					String.Format(
						CultureInfo.CurrentCulture,
						Daldalio.Adaxes.Adsi.Resources.ReportStrings.ErrorCantCastIncludeConditionTemplate,
						typeof(ICloneable)));
			}

			// References are resolved on a clone so the caller's conditions keep their unresolved
			// references and can be resolved again for another recipient.
			IAdmReportIncludeObjectConditions result = (IAdmReportIncludeObjectConditions)cloneableConditions.Clone();

			List<string> warningsCollection = new List<string>();
			foreach (IAdmConditionSet conditionSet in result.Conditions)
			{
				if (conditionSet == null || conditionSet.Conditions == null || conditionSet.Conditions.Length == 0)
				{
					continue;
				}

				foreach (IAdmCondition condition in conditionSet.Conditions)
				{
					// Conditions that hold no value references are left untouched in the clone.
					IValueReferenceHolder valueReferenceHolder = condition as IValueReferenceHolder;
					if (valueReferenceHolder == null)
					{
						continue;
					}

					string[] retrievalWarnings;
					// A fresh context is built for each condition; all of them use the same args
					// and the GET value target.
					ResolveValueReferenceContext context = new ResolveReportValueReferenceContext(args, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
					valueReferenceHolder.ResolveContainedValueReferences(
						args.Recipient,
						context.ValueRetriever,
						out retrievalWarnings);
					if (retrievalWarnings != null && retrievalWarnings.Length > 0)
					{
						warningsCollection.AddRange(retrievalWarnings);
					}
				}
			}

			// Warnings stay null rather than an empty array when nothing was reported, so callers
			// must check for null.
			if (warningsCollection.Count > 0)
			{
				warnings = warningsCollection.ToArray();
			}

			return result;
		}
	}
}
