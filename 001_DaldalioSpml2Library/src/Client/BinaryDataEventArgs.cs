/*
 * Event data holding a raw byte array; the property can be replaced after construction, and
 * neither the constructor nor the setter checks for null.
 */
using System;

namespace Daldalio.Spml2Library.Client
{
	public class BinaryDataEventArgs :
		EventArgs
	{
		#region Fields

		private byte[] binaryData;

		#endregion

		#region Constructors

		public BinaryDataEventArgs( byte[] binaryData )
		{
			this.binaryData = binaryData;
		}

		#endregion

		#region Properties

		public byte[] BinaryData
		{
			get
			{
				return binaryData;
			}

			set
			{
				binaryData = value;
			}
		}

		#endregion
	}
}
