using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;

using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Represents a result of multiple operation execution.
	/// </summary>
	public class BatchOperationResult
	{
		private string result;
		private OperationResultType resultType;
		private List<OperationResult> operations = new List<OperationResult>(); 

		/// <summary>
		/// Initializes a new instance of the <see cref="BatchOperationResult"/> class.
		/// </summary>
		/// <param name="operations">The completed operations.</param>
		public BatchOperationResult(ICollection<OperationResult> operations)
		{
			if (operations == null)
			{
				throw new ArgumentNullException("operations");
			}

			// Copy so that later changes to the caller's collection do not alter Operations or the
			// computed counts.
			this.operations = new List<OperationResult>(operations);

			// Calculate successed and failured operations count.
			int failured = 0, succeeded = 0, pending = 0;
			// Anything that is neither Error nor Pending is counted as succeeded.
			foreach (OperationResult result in operations)
			{
				if (result.ResultType == OperationResultType.Error)
				{
					failured++;
				}
				else if (result.ResultType == OperationResultType.Pending)
				{
					pending++;
				}
				else
				{
					succeeded++;
				}
			}

			// Choose overall result type
			StringBuilder resultTypes = new StringBuilder();
			// Precedence: Error, then Pending, then Success. An empty input gives Success with an
			// empty Result.
			resultType = OperationResultType.Success;
			// Parts are joined in the order failed, pending, succeeded with ", ". For example, 2
			// failed and 3 succeeded give Error, with the failed template for 2 followed by the
			// succeeded template for 3.
			if (failured > 0)
			{
				resultType = OperationResultType.Error;
				resultTypes.Append(
					BuildOneOrManyItemString(failured,
					                         Strings.OneOperationFailed,
					                         Strings.OperationsFailedTemplate));
			}
			if (pending > 0)
			{
				if (failured == 0)
				{
					resultType = OperationResultType.Pending;
				}
				else
				{
					resultTypes.Append(", ");
				}

				resultTypes.Append(
					BuildOneOrManyItemString(pending,
					                         Strings.OneOperationSuspended,
					                         Strings.OperationsSuspendedTemplate));
			}
			if (succeeded > 0)
			{
				if (failured > 0 || pending > 0)
				{
					resultTypes.Append(", ");
				}
				resultTypes.Append(
					BuildOneOrManyItemString(succeeded,
					                         Strings.OneOperationSucceed,
					                         Strings.OperationsSucceedTemplate));
			}
			result = resultTypes.ToString();
		}

		/// <summary>
		/// Gets the operations.
		/// </summary>
		public ICollection<OperationResult> Operations
		{
			get { return operations; }
		}
	
		/// <summary>
		/// Gets the result type.
		/// </summary>
		public OperationResultType ResultType
		{
			get { return resultType; }
		}

		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public string Result
		{
			get { return result; }
			// Setting this replaces only the text; ResultType keeps its computed value.
			set { result = value; }
		}

		/// <summary>
		/// Gets the count of error messages.
		/// </summary>
		public int ErrorMessageCount
		{
			get
			{
				int result = 0;
				// Summed over every operation's inner messages, and recomputed on every read.
				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].InnerMessages.CalculateMessageCount(
						MessageType.Error);
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the count of triggered operation messages.
		/// </summary>
		public int TriggeredOperationMessageCount
		{
			get
			{
				int result = 0;
				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].InnerMessages.CalculateMessageCount(
						MessageType.TriggeredOperation);
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the count of warning messages.
		/// </summary>
		public int WarningMessageCount
		{
			get
			{
				int result = 0;
				for (int i = 0; i < operations.Count; i++)
				{
					result += operations[i].InnerMessages.CalculateMessageCount(
						MessageType.Warning);
				}
				return result;
			}
		}

		private static string BuildOneOrManyItemString(int itemCount, string oneItemString, string manyItemsString)
		{
			// Exactly one item uses the fixed singular text. Any other count is passed as the
			// first format argument of the template.
			if (itemCount == 1)
			{
				return oneItemString;
			}

			return string.Format(CultureInfo.CurrentCulture, manyItemsString, itemCount);
		}
	}
}
