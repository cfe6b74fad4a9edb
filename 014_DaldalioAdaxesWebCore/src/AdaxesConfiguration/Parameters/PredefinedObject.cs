/*
 * Immutable entry that pairs display text with a reference to a directory object and a flag for
 * using it by default. The constructor sets all three values once and does no null checks.
 */
using Daldalio.Adaxes.Web.Core.Directory;
using System.Web;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class PredefinedObject
	{
		#region Properties

		public string DisplayText
		{
			get
			{
				return displayText;
			}
		}

		public DirectoryObjectReference ObjectReference
		{
			get
			{
				return objectReference;
			}
		}

		public bool UseByDefault
		{
			get
			{
				return useByDefault;
			}
		}

		#endregion

		public PredefinedObject(
			string displayText,
			DirectoryObjectReference objectReference,
			bool useByDefault)
		{
			this.displayText = displayText;
			this.objectReference = objectReference;
			this.useByDefault = useByDefault;
		}

		#region Fields

		private readonly string displayText;
		private readonly DirectoryObjectReference objectReference;
		private readonly bool useByDefault;

		#endregion
	}
}
