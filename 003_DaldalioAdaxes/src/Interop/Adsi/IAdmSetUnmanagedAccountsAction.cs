/*
 * Internal interface holding two arrays of SID strings, one to add and one to remove.
 */
namespace Daldalio.Adaxes.Interop.Adsi
{
	internal interface IAdmSetUnmanagedAccountsAction
	{
		string[] AddUnmanagedAccountSids
		{
			get;
			set;
		}

		string[] RemoveUnmanagedAccountSids
		{
			get;
			set;
		}
	}
}
