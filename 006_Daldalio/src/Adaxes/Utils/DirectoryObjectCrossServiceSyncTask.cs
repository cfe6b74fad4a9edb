/*
 * Runs on a separate thread: it runs a directory search supplied by a subclass and passes each
 * result to the per-object Execute. A failure on one object is logged and does not stop the
 * others.
 */
namespace Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils.SystemLog;

public abstract class DirectoryObjectCrossServiceSyncTask : CrossServiceSyncTask
{
	protected DirectoryObjectCrossServiceSyncTask(IAdmObject admObject) : base(admObject)
	{
	}

	public override TaskExecutionMode ExecutionMode
	{
		get { return TaskExecutionMode.SeparateThread; }
	}

	public override void Execute()
	{
		//Search and execute a set of events
		AdmSearchResult[] searchResultArray;

		using (ISearchResultIterator searchResultIterator = CreateTargetObjectDirectorySearcher().ExecuteSearch())
		{
			// All results are fetched and the iterator is disposed before any processing, so the
			// search is closed during the per-object work.
			searchResultArray = searchResultIterator.FetchAll();
		}

		foreach (AdmSearchResult element in searchResultArray)
		{
			// Abort is checked before each object, so the remaining results are skipped once the
			// task is aborted.
			if (Aborted)
			{
				return;
			}

			try
			{
				Execute(element);
			}
			catch (Exception ex)
			{
				string reportingObjectName = ObjectNameHelper.GetObjectName(element.AdsPath, ObjectNameFormattingOptions.None);
				Logger.Log(LogId.TaskWasNotExecuted, this, reportingObjectName, new LogMessageOptions { Exception = ex });
			}
		}

		return;
	}

	protected abstract DirectorySearcher CreateTargetObjectDirectorySearcher();
	protected abstract void Execute(AdmSearchResult searchResult);
}
