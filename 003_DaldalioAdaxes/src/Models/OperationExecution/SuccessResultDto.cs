using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Models.OperationExecution
{
	/// <summary>
	/// The result of an operation that succeeded.
	/// </summary>
	public class SuccessResultDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether the operation changed nothing.
		/// </summary>
		public bool NoChanges { get; set; }

		/// <summary>
		/// Gets or sets the DN of the object after the operation.
		/// </summary>
		public string ActualObjectDN { get; set; }

		/// <summary>
		/// The messages (warnings, information) that the operation's execution log holds.
		/// </summary>
		public OperationResultMessageDto[] Messages { get; set; }

		/// <summary>
		/// The result of the last operation done on <paramref name="obj"/>. NoChanges is the
		/// operation's no-op flag (false when the object keeps no last-operation info); the DN comes
		/// from <paramref name="actualDNProvider"/> when given, else from the object's refreshed
		/// path when that is a DN path.
		/// </summary>
		public static SuccessResultDto CreateFromLastOperation(IAdmTop obj, Func<string> actualDNProvider)
		{
			if (obj == null)
				throw new ArgumentNullException(nameof(obj));

			IAdmOperationInfo2 info = null;
			if (obj is IAdmLastOperationOps lastOperationOps)
			{
				try
				{
					info = (IAdmOperationInfo2)lastOperationOps.GetLastOperationInfo();
				}
				catch (InvalidOperationException)
				{
				}
			}

			string dn;
			if (actualDNProvider != null)
			{
				dn = actualDNProvider();
			}
			else
			{
				obj.UpdateAdsPath();
				var path = new AdsPath(obj.ADsPath);
				dn = path.PathType == AdsPathType.DN ? path.DN : null;
			}

			return new SuccessResultDto
			{
				NoChanges = info != null && info.Noop,
				ActualObjectDN = dn,
				Messages = info != null ? OperationResultMessageDto.Create(info.ExecutionLog, false) : null,
			};
		}
	}
}
