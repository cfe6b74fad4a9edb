/*
 * Pushes its name onto the shared context on creation and pops it on dispose; Reset resyncs the
 * snapshot.
 */
using System;

namespace Daldalio.Adaxes.Web.Migration
{
	internal class SectionMark : IDisposable
	{
		public SectionMark(string sectionName)
		{
			SectionContext.Instance.Push(sectionName);
		}

		public static void Reset()
		{
			SectionContext.Instance.UpdateCurrentStack();
		}

		public void Dispose()
		{
			SectionContext.Instance.Pop();
		}
	}
}
