/*
 * MediatR request naming a session by a Guid taken from the route, answered with a DateTime.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class RenewPssEnrollmentSessionRequest: IRequest<DateTime>
	{
		[FromRoute, Required]
		public Guid Id { get; set; }
	}
}
