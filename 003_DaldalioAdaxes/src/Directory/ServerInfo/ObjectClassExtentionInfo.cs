namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System.Collections.Generic;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// Immutable pair of a class name and the auxiliary class names that go with it. The list is
	/// kept by reference, not copied.
	/// </summary>
	internal class ObjectClassExtentionInfo
	{
		private string extendingClass;
		private IReadOnlyList<string> auxilaryObjectClasses;

		public ObjectClassExtentionInfo(string extendingClass, IReadOnlyList<string> auxilaryObjectClasses)
		{
			this.extendingClass = extendingClass;
			this.auxilaryObjectClasses = auxilaryObjectClasses;
		}

		public string ExtendingClass
		{
			get { return extendingClass; }
		}

		public IReadOnlyList<string> AuxilaryObjectClasses
		{
			get { return auxilaryObjectClasses; }
		}
	}
}
