using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
	/// <summary>
	/// Представляет параметр с операцией выбора даты и времени
	/// </summary>
	public class ParameterDateTimeInfo : ParameterInfo
	{
		/// <summary>
		/// Создаёт новый экземпляр класса <see cref="ParameterDateTimeInfo"/>.
		/// </summary>
		public ParameterDateTimeInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			bool allowChangeTime,
			object minDate, // in fact DateTime, but may be valueref expression
			object maxDate  // ^
			)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			// minDate and maxDate are DateTime values or value-reference expressions, so they are
			// kept as object.
			this.allowChangeTime = allowChangeTime;
			this.minDate = minDate;
			this.maxDate = maxDate;
		}

		/// <inheritdoc/>
		public override ADM_PARAMETERTYPE_ENUM Type
		{
			get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAM_DATE_TIME; }
		}

		/// <summary>
		/// Показывает, возможно ли в операции выбора даты и времени изменить компонент "Время".
		/// </summary>		
		public bool AllowChangeTime
		{
			get { return allowChangeTime; }
		}

		/// <summary>
		/// Минимально возможная дата, или выражение ссылки на значение, возвращающее дату.
		/// </summary>
		/// <remarks>
		/// Если объявлено как выражение на ссылку на значение, то возвращаемое значение может
		/// быть или <see cref="DateTime"/>, или строкой в формате "yy/M/d" или "yyyy/M/d".
		/// </remarks>
		/// <example>
		/// <para>minDate может быть передана строка в формате: 01/02/02</para>
		/// <para>minDate может быть передана строка в формате: 1900/02/01</para>
		/// </example>
		public object MinDate
		{
			get { return minDate; }
		}

		/// <summary>
		/// Максимально возможная дата, или выражение ссылки на значение, возвращающее дату.
		/// </summary>
		/// <remarks>
		/// Если объявлено как выражение на ссылку на значение, то возвращаемое значение может
		/// быть или <see cref="DateTime"/>, или строкой в формате "yy/M/d" или "yyyy/M/d".
		/// </remarks>
		/// <example>
		/// <para>maxDate может быть передана строка в формате: 01/02/02</para>
		/// <para>maxDate может быть передана строка в формате: 1900/02/01</para>
		/// </example>
		public object MaxDate
		{
			get { return maxDate; }
		}

		readonly bool allowChangeTime;

		readonly object minDate;

		readonly object maxDate;
	}
}
