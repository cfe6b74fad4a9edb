using System;

namespace Daldalio.Remoting.Messaging {
	/// <summary>
	/// Параметр метода.
	/// </summary>
	[Serializable]
	public class MethodCallParameter {
		/// <summary>
		/// Имя параметра.
		/// </summary>
		public string ParameterName { get; set; }

		/// <summary>
		/// Тип параметра.
		/// </summary>
		public Type ParameterType { get; set; }

		/// <summary>
		/// Положение параметра.
		/// </summary>
		public bool IsOut { get; set; }

		/// <summary>
		/// Значение параметра.
		/// </summary>
		public object Value { get; set; }
	}
}
