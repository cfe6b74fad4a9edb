/*
 * Contract for handling a ServiceUnavailableException, given the MVC filter ExceptionContext in
 * which it was raised.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth;

public interface IAuthSessionServiceUnavailableExceptionHandler
{
	void Handle(
		ServiceUnavailableException exception,
		ExceptionContext context);
}
