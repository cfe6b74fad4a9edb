/*
 * Pairs an object type name with an OperationDisplayMode for XML serialization, which stores the
 * mode as an integer attribute.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class OperationObjectTypeCustomization
	{
		private string objectType;

		private OperationDisplayMode displayMode;

		public OperationObjectTypeCustomization()
		{
		}

		public OperationObjectTypeCustomization(string objectType, OperationDisplayMode displayMode)
		{
			this.objectType = objectType;
			this.displayMode = displayMode;
		}

		[XmlAttribute("objectType")]
		public string ObjectType
		{
			get => objectType;
			set => objectType = value;
		}

		[XmlIgnore]
		public OperationDisplayMode DisplayMode
		{
			get => displayMode;
			set => displayMode = value;
		}

		/// <summary>
		/// The serializer reads and writes the mode through this integer, and any int is cast to
		/// the enum without a range check, so unknown values survive a round trip.
		/// </summary>
		[XmlAttribute("displayMode")]
		public int DisplayModeInternal
		{
			get => (int)displayMode;
			set => displayMode = (OperationDisplayMode)value;
		}
	}
}
