/*
 * Pairs a reference to a directory object with text to show for it and a flag marking it as the
 * default choice. All three values are fixed at construction and never checked.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class PredefinedDirectoryObject
	{
		private string displayText;
		private DirectoryObjectReference objectReference;
		private bool useByDefault;

		public PredefinedDirectoryObject(
			string displayText,
			DirectoryObjectReference objectReference,
			bool useByDefault)
		{
			this.displayText = displayText;
			this.objectReference = objectReference;
			this.useByDefault = useByDefault;
		}

		public string DisplayText
		{
			get { return this.displayText; }
		}

		public DirectoryObjectReference ObjectReference
		{
			get { return this.objectReference; }
		}

		public bool UseByDefault
		{
			get { return this.useByDefault; }
		}
	}
}
