using System;

using Daldalio.Lorverio.Interop.Adsi;
using Daldalio.Lorverio.Interop.Adsi.Utils;
using Daldalio.Lorverio.Adsi.Utils;
using Daldalio.Lorverio.Adsi.Scripting;

namespace Daldalio.Lorverio.Adsi
{
	public interface IAdmObject : IAdmTop, IADs, IADsObjectOptions, IADsDeleteOps,
		IAdmSmsOps, IAdmRunScriptOps, IAdmSendMail
	{
		event EventHandler<RefreshPropertiesEventArgs> RefreshProperties;

		AdmObjectInfo ObjectInfo { get; }
		AdmObjectTypeInfo ObjectTypeInfo { get; }
		bool Pipelined { get; }

		/// <summary>
		/// Return the object in pipelined or non-pipelined mode; the Pipelined property reports
		/// which mode this instance is in.
		/// </summary>
		IAdmObject AsPipelined();
		IAdmObject AsNonPipelined();

		bool Compare(string propName, object value);
		IAdmObject Copy(string targetPath);
	}
}
