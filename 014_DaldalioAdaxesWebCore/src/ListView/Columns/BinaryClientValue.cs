using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	/// <summary>
	/// Holds binary property value, that has view representation.
	/// </summary>
	public class BinaryClientValue
	{
		private string type;
		private byte[] data;
		private string dataProviderUrl;
		private int size;

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryClientValue"/> class with requested info.
		/// </summary>
		/// <param name="type">The Mime type of the value.</param>
		/// <param name="size">The size (bytes) of full original value.</param>
		/// <param name="dataProviderUrl">URL to call service API to obtain the full original value.</param>
		/// <param name="data">The preview value bytes.</param>
		public BinaryClientValue(string type, int size, string dataProviderUrl, byte[] data)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(type, nameof(type));
			// Preview data must be present; a null result from the resizer is rejected here.
			ExceptionHelper.ThrowIfNullOrEmpty(data, nameof(data));

			this.type = type;
			this.size = size;
			this.dataProviderUrl = dataProviderUrl;
			this.data = data;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryClientValue"/> class with preview value data.
		/// </summary>
		/// <param name="type">The Mime type of the value.</param>
		/// <param name="size">The size (bytes) of full original value.</param>
		/// <param name="dataProviderUrl">URL to call service API to obtain the full original value.</param>
		/// <remarks>
		/// Used only for MIME-types that require preview image,
		/// the full original value must be obtained by calling the
		/// REST service using the specified URL.
		/// </remarks>
		public BinaryClientValue(string type, int size, string dataProviderUrl)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(type, nameof(type));
			// This form needs a URL because the client has no bytes and must download the value.
			ExceptionHelper.ThrowIfNullOrEmpty(dataProviderUrl, nameof(dataProviderUrl));

			this.type = type;
			this.size = size;
			this.dataProviderUrl = dataProviderUrl;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryClientValue"/> class with original value data info.
		/// </summary>
		/// <param name="type">The Mime type of the value.</param>
		/// <param name="size">The size (bytes) of original value.</param>
		/// <remarks>
		/// Used only for MIME-types that can be displayed without any additional info.
		/// There is no preview image.
		/// </remarks>
		public BinaryClientValue(string type, int size)
		{
			// Neither data nor URL is set, so the client gets only type and size.
			ExceptionHelper.ThrowIfNullOrEmpty(type, nameof(type));

			this.type = type;
			this.size = size;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryClientValue"/> class with full original value.
		/// </summary>
		/// <param name="type">The Mime type of the value.</param>
		/// <param name="data">The original value.</param>
		/// <remarks>
		/// Used only for MIME-types that can be displayed without any additional info.
		/// The <see cref="BinaryClientValue.Size"/> is set to the length of the <paramref name="data"/> array.
		/// The full original value is taken from the <paramref name="data"/> array.
		/// There is no preview image, no provider URL.
		/// </remarks>
		[JsonConstructor]
		public BinaryClientValue(string type, byte[] data)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(type, nameof(type));
			ExceptionHelper.ThrowIfNullOrEmpty(data, nameof(data));

			this.type = type;
			// Size always equals the array length in this form, since the data is the full value.
			this.size = data.Length;
			this.data = data;
		}

		/// <summary>
		/// Gets the Mime type of the value.
		/// </summary>
		public string Type
		{
			get { return this.type; }
		}

		/// <summary>
		/// Gets the current value data.
		/// If the value of <see cref="BinaryClientValue.DataProviderUrl"/> property is empty -
		/// holds original value, otherwise contains the preview image.
		/// </summary>
		public byte[] Data
		{
			get { return this.data; }
		}

		/// <summary>
		/// Gets URL to call service API to obtain the full original value.<para>Empty if no additional info need to be provided.</para>
		/// </summary>
		public string DataProviderUrl
		{
			get { return this.dataProviderUrl; }
		}

		/// <summary>
		/// Gets the size (bytes) of full original value.
		/// </summary>
		public int Size
		{
			get { return this.size; }
		}
	}
}
