using System;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Web.Resources;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// Containts information about operation result.
	/// </summary>
	public class BatchOperationResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BatchOperationResult"/> class.
		/// </summary>
		/// <param name="operations">Oparations result.</param>
		public BatchOperationResult( ICollection<OperationResult> operations)
        {
            if (operations == null)
            {
                throw new ArgumentNullException("operations");
            }

            // The list is copied, so later changes to the caller's collection don't affect
            // Operations.
            this.operations = new List<OperationResult>(operations);
            int failedOperationCount = 0;
            int successfulOperationCount = 0;
            int suspendedOperationCount = 0;

			// Anything neither Erroneous nor Pending counts as successful.
			foreach (OperationResult operation in operations)
			{
				if (operation.ResultType == OperationResultType.Erroneous)
				{
					failedOperationCount++;
				}
				else if (operation.ResultType == OperationResultType.Pending)
				{
					suspendedOperationCount++;
				}
				else
				{
					successfulOperationCount++;
				}
			}

            StringBuilder stringBuilder = new StringBuilder();
            // Precedence is Erroneous, then Pending, then Successful. Example: 2 failed, 1 pending
            // and 3 succeeded give an Erroneous type and a summary listing failed, suspended and
            // succeeded, joined by ", ". An empty collection is Successful with an empty summary.
            resultType = OperationResultType.Successful;

			if (failedOperationCount > 0)
			{
				resultType = OperationResultType.Erroneous;
				stringBuilder.Append(BuildOneOrManyItemString(failedOperationCount, Strings.OneOperationFailed, Strings.OperationsFailedTemplate));
			}

			if (suspendedOperationCount > 0)
			{
				if (failedOperationCount > 0)
				{
					stringBuilder.Append(", ");
				}
				else
				{
					resultType = OperationResultType.Pending;
				}

				stringBuilder.Append(BuildOneOrManyItemString(suspendedOperationCount, Strings.OneOperationSuspended, Strings.OperationsSuspendedTemplate));
			}

			if (successfulOperationCount > 0)
			{
				if (failedOperationCount > 0 || suspendedOperationCount > 0)
				{
					stringBuilder.Append(", ");
				}

				stringBuilder.Append(BuildOneOrManyItemString(successfulOperationCount, Strings.OneOperationSucceed, Strings.OperationsSucceedTemplate));
			}

			this.result = stringBuilder.ToString();
		}

		/// <summary>
		/// Gets amount of warning messages in the whole set of results.
		/// </summary>
		public int WarningMessageCount
		{
			// These totals are recomputed from the operations on every read.
			get
			{
				int result = 0;

				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].WarningCount;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets amount of error messages in the whole set of results.
		/// </summary>
		public int ErrorMessageCount
		{
			get
			{
				int result = 0;

				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].ErrorCount;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets amount of triggered operation messages in the whole set of results.
		/// </summary>
		public int TriggeredOperationMessageCount
		{
			get
			{
				int result = 0;

				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].TriggeredOperationCount;
				}

				return result;
			}
		}

        /// <summary>
        /// Gets a collection that contains information about included operations.
        /// </summary>
        public ICollection<OperationResult> Operations
        {
            get { return this.operations; }
        }

		/// <summary>
		/// Gets or sets operation result.
		/// </summary>
		public string Result
		{
			get { return result; }
			// Setting this replaces the generated summary text only; ResultType keeps its computed
			// value.
			set { result = value; }
		}

        /// <summary>
        /// Gets whether operation was successful <seealso cref="OperationResultType"/>.
        /// </summary>
        public OperationResultType ResultType
        {
            get { return resultType; }
        }

        private string result;
        private OperationResultType resultType;
        private List<OperationResult> operations = new List<OperationResult>();

		/// <summary>
		/// Builds the one or many item string.
		/// </summary>
		/// <param name="itemCount">The item count.</param>
		/// <param name="oneItemString">The one item string.</param>
		/// <param name="manyItemsString">The many items string.</param>
		/// <returns></returns>
		private static string BuildOneOrManyItemString(int itemCount, string oneItemString, string manyItemsString)
		{
			// Exactly one uses the fixed text; any other count formats the template. Callers pass
			// only counts above zero.
			if (itemCount == 1)
			{
				return oneItemString;
			}
			else
			{
				return string.Format(CultureInfo.CurrentCulture, manyItemsString, itemCount);
			}
		}
    }
}
