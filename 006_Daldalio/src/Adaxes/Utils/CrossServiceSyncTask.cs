namespace Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

/// <summary>
/// A scheduled task tied to one directory object, whose ownership among instances goes through its
/// CrossServiceSyncRoot.
/// </summary>
public abstract class CrossServiceSyncTask : Task
{
	private readonly IAdmObject admObject;
	private readonly CrossServiceSyncRoot crossServiceSyncRoot;

	protected CrossServiceSyncTask(IAdmObject admObject)
	{
		this.admObject = admObject ?? throw new ArgumentNullException(nameof(admObject));
		// Building the sync root here may write the object class to the directory during
		// construction.
		crossServiceSyncRoot = new CrossServiceSyncRoot(this.admObject);
	}

	public abstract DateTime CalculateNextExecutionTime();

	public Guid TaskGuid
	{
		// The directory GUID is the key for the running and seized task maps of the manager.
		get { return AdmObject.ObjectInfo.ObjectGuid; }
	}

	protected IAdmObject AdmObject
	{
		get { return admObject; }
	}

	//Using hack: shouldn't be accessible. Restricted to internal but
	//doesn't have other options to help derived classes to work with storage
	internal CrossServiceSyncRoot CrossServiceSyncRoot
	{
		get { return crossServiceSyncRoot; }
	}
}
