/*
 * Reads and writes the approver settings kept in the "adm-ActionApproversInfo" property of a
 * directory object. IsApprovalRequired only checks whether that property has a value.
 * GetApproversInfo parses the stored XML bytes into a RequestApproversInfo and returns an empty
 * one when the property is missing. SetApproversInfo writes null to the property when there is
 * nothing to store, and otherwise has the approvers object serialize itself onto the directory
 * object.
 */
using System.Runtime.Serialization;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using System.Xml.Schema;

namespace Daldalio.Adaxes.BusinessRules
{
	#region BusinessRuleActionApprovalHelper
	internal static class BusinessRuleActionApprovalHelper
	{
		// E_ADS_PROPERTY_NOT_FOUND
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

		private const int ERROR_DS_UNWILLING_TO_PERFORM = 8245;

		/// <summary>
		/// A missing property counts as "no approval"; any other COM failure is rethrown to the
		/// caller.
		/// </summary>
		public static bool IsApprovalRequired(IAdmTop obj)
		{
			byte[] approversXml;
			try
			{
				approversXml = (byte[])((IADs)obj).Get("adm-ActionApproversInfo");
			}
			catch (COMException e)
			{
				if (e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
				{
					approversXml = null;
				}
				else
				{
					throw;
				}
			}

			return approversXml != null;
		}

		public static IAdmRequestApproversInfo GetApproversInfo(IAdmObject obj)
		{
			byte[] approversXml = null;
			try
			{
				approversXml = (((IADs)obj).Get("adm-ActionApproversInfo")) as byte[];
			}
			catch (COMException e)
			{
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw;
				}
			}
			
			// A missing property yields an empty approvers object tied to the object's client
			// context and pipelined mode, never null.
			if (approversXml == null)
			{
				return new RequestApproversInfo(obj.ObjectInfo.ClientContext, obj.Pipelined);
			}
			using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(approversXml))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.None;
				using (XmlReader reader = XmlReader.Create(memStream, settings))
				{
					// Skips ahead to the first "requestApprovers" element in that namespace; bytes
					// without one raise a SerializationException instead of returning partial
					// data.
					if (!reader.ReadToFollowing("requestApprovers", "http://daldalio.com/adaxes"))
					{
						throw new SerializationException(ExceptionHelper.FormatMessage(
							Strings.ErrorElementNotFoundTemplate,
							"http://daldalio.com/adaxes",
							"requestApprovers"
							));
					}

					var approversInfo = new RequestApproversInfo(
						obj.ObjectInfo.ClientContext,
						obj.Pipelined
						);
						
					approversInfo.ReadXml(reader);

					return approversInfo;
				}
			}
		}

		public static void SetApproversInfo(
			IAdmTop obj,
			IAdmRequestApproversInfo info
			)
		{
			// Null info, or info that names no approver, writes null to the property instead of
			// serializing.
			if (info == null || !info.AnyApproverSpecified)
			{
				((IADs)obj).Put("adm-ActionApproversInfo", null);
				return;
			}

			var serializable = info as IDirectorySerializable;
			// Only IDirectorySerializable implementations can be stored; any other implementation
			// is rejected with a DirectoryComException.
			if (!(info is IDirectorySerializable))
			{
				throw new Adsi.Exceptions.DirectoryComException(
					Strings.ErrorSourceServiceDoesntSupportOperation,
					ComHresult.FromWin32(ERROR_DS_UNWILLING_TO_PERFORM)
					);
			}
			serializable.Serialize(obj);
		}
	}
	#endregion
}
