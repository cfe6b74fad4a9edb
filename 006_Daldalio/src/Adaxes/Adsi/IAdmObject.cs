/*
 * Declares the central directory object interface, combining the ADSI and Adm interfaces with a
 * property-refresh event, object and type info, pipelined and non-pipelined views, comparison of a
 * value by property name, and copying to a target path.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Scripting;

namespace Daldalio.Adaxes.Adsi
{
	public interface IAdmObject : IAdmTop, IADs, IADsObjectOptions, IADsDeleteOps,
		IAdmSmsOps, IAdmRunScriptOps, IAdmSendMail
	{
		event EventHandler<RefreshPropertiesEventArgs> RefreshProperties;

		AdmObjectInfo ObjectInfo { get; }
		AdmObjectTypeInfo ObjectTypeInfo { get; }
		bool Pipelined { get; }

		IAdmObject AsPipelined();
		IAdmObject AsNonPipelined();

		bool Compare(string propName, object value);
		IAdmObject Copy(string targetPath);
	}
}
