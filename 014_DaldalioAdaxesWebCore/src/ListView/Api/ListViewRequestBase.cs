using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
	/// <summary>
	/// Базовый класс для запросов, обрабатывающих список.
	/// </summary>
	/// <typeparam name="TBody">Тип тела запроса.</typeparam>
	public abstract class ListViewRequestBase<TBody>
	{
		/// <summary>
		/// Идентификатор списка, обрабатываемого запросом. Значение берется из маршрута.
		/// </summary>
		[Required]
		[FromRoute]
		public Guid Id { get; set; }

		/// <summary>
		/// Тело запроса.
		/// </summary>
		[FromBody]
		[Required]
		public TBody Body { get; set; }
	}
}
