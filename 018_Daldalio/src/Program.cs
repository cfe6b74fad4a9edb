using Daldalio.Adaxes.SpmlWebService;
using Daldalio.Adaxes.SpmlWebService.Common;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.Extensions.DependencyInjection;

// The SPML web service: the SPML 2.0 SOAP endpoint (SpmlProviderController) and the test page that
// sends it sample requests (HomeController), under Windows (Negotiate) authentication.
try
{
	Initializer.Init();
}
catch (FatalErrorException ex)
{
	Console.Error.WriteLine(ex.Message);
	return 1;
}

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddAuthentication(NegotiateDefaults.AuthenticationScheme).AddNegotiate();
builder.Services.AddAuthorization();
builder.Services.AddControllersWithViews();

var app = builder.Build();
app.Lifetime.ApplicationStopped.Register(Initializer.Shutdown);
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();
return 0;
