using System;

namespace Daldalio.Remoting.Messaging {
	/// <summary>
	/// Выходной параметр метода.
	/// </summary>
	[Serializable]
	public class MethodCallOutParameter {
		/// <summary>
		/// Имя выходного параметра.
		/// </summary>
		public string ParameterName { get; set; }

		/// <summary>
		/// Выходное значение параметра.
		/// </summary>
		public object OutValue { get; set; }
	}
}
