/*
 * Serves a test page for sending SPML requests. GET and POST both build a view model that lists
 * the sample groups from the configured XML file; when nothing is posted, the form is prefilled
 * from a selected sample file, and its provider URI points back at SpmlProviderController. A valid
 * POST sends the body to the chosen URI with the selected credentials and shows either the
 * indented reply or the caught exception on the Index view.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.SpmlWebService.Models;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Adaxes.SpmlWebService.Utils;
using Microsoft.Extensions.Hosting;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Microsoft.AspNetCore.Authorization;

namespace Daldalio.Adaxes.SpmlWebService.Controllers
{
	[Route("")]
	[Authorize]
	public class HomeController : Controller
	{
		private const string sampleRequestsFolderName = "SampleRequests";

		private readonly IHostEnvironment hostEnvironment;

		public HomeController(IHostEnvironment hostEnvironment)
		{
			this.hostEnvironment = hostEnvironment;
		}

		static HomeController()
		{
			// This runs once, before the type is first used, and clears the process-wide default
			// proxy, so requests go straight to the provider URI.
			WebRequest.DefaultWebProxy = null;
		}

		[HttpGet]
		public IActionResult Index(string? selectedRequest)
		{
			var model = CreateViewModel(null, selectedRequest);
			return View(model);
		}

		[HttpPost]
		public async Task<IActionResult> SendRequest([FromQuery] string? selectedRequest, SendRequestModel request)
		{
			var model = CreateViewModel(request, selectedRequest);

			// Invalid input skips the call and only redisplays the form; any exception from
			// sending is shown on the page instead of being propagated.
			if (ModelState.IsValid)
			{
				try
				{
					model.Response = await SendSpmlRequest(request)
						.ConfigureAwait(true);
				}
				catch (Exception ex)
				{
					model.Error = ex;
				}
			}

			return View("Index", model);
		}

		private SampleSpmlRequestContainer GetSampleRequestContainer()
		{
			var fileName = Path.Combine(this.hostEnvironment.ContentRootPath, ConfigurationProvider.WebServiceSection.SampleSpmlRequestsFile);
			return SampleSpmlRequestContainer.Deserialize(fileName);
		}

		private HomeViewModel CreateViewModel(SendRequestModel? request, string? selectedRequestFile)
		{
			// The sample file is read and deserialized again on every GET and POST, so changes to
			// it show up on the next request.
			var container = GetSampleRequestContainer();
			if (request == null)
			{
				request = CreateDefaultRequest(selectedRequestFile);
			}

			var model = new HomeViewModel
			{
				Request = request,
				SelectedRequestFile = selectedRequestFile,
				ProductName = AdaxesEnvironment.GetProductNameAndVersion(
					includeCommercialVersion: true,
					includeAppVersion: false),
				ProductSiteUrl = AdaxesEnvironment.WebsiteUrl
			};

			foreach (var group in container.Groups)
			{
				model.SampleRequestGroups.Add(new SpmlRequestGroupInfo(group, selectedRequestFile));
			}

			return model;
		}

		private Task<string> SendSpmlRequest(SendRequestModel request)
		{
			// Only CurrentUser requests go through RunAsContextUser; the other types call the
			// sender directly. The send itself is synchronous and wrapped in a completed task.
			if (request.AuthType != AuthType.CurrentUser)
			{
				var response = SendSpmlRequestCore(request);
				return Task.FromResult(response);
			}

			return this.ControllerContext.HttpContext
				.RunAsContextUser(() =>
				{
					var response = SendSpmlRequestCore(request);
					return Task.FromResult(response);
				});
		}

		private static string SendSpmlRequestCore(SendRequestModel request)
		{
			using var client = new WebClient();
			if (request.AuthType == AuthType.CurrentUser)
			{
				client.UseDefaultCredentials = true;
			}
			else if (request.AuthType == AuthType.Custom)
			{
				client.Credentials = new NetworkCredential(request.Username, request.Password);
			}

			client.Headers.Add(HttpRequestHeader.ContentType, "text/xml;charset=utf-8");
			if (!string.IsNullOrEmpty(request.SoapAction))
			{
				client.Headers.Add("SOAPAction", request.SoapAction);
			}

			// UploadString posts the body and throws WebException on a failure status, which
			// SendRequest stores as the page error.
			var response = client.UploadString(request.ProviderUri, request.SpmlRequest);
			return AddIndents(response);
		}

		private SendRequestModel CreateDefaultRequest(string? selectedRequestFile)
		{
			var request = new SendRequestModel();

			var urlBuilder = new UriBuilder
			{
				Scheme = this.Request.Scheme,
				Host = this.Request.Host.Host,
				Port = this.Request.Host.Port ?? -1,
				Path = this.Request.PathBase + "/" + SpmlProviderController.Route
			};
			request.ProviderUri = urlBuilder.ToString();

			string? fileToLoad = null;
			if (!string.IsNullOrEmpty(selectedRequestFile))
			{
				fileToLoad = GetSelectedFileFullPath(selectedRequestFile);
			}

			if (fileToLoad != null)
			{
				using (var reader = new StreamReader(fileToLoad, Encoding.UTF8)) // default encoding
				{
					request.SpmlRequest = reader.ReadToEnd();
					// The sample text is a composite format string: {0} becomes the LDAP domain
					// name, or "all domains" when the LDAP provider is disabled. A literal brace
					// in a sample must be doubled, or string.Format throws FormatException.
					if (!ConfigurationProvider.WebServiceSection.LdapProvider.Disabled)
					{
						request.SpmlRequest = string.Format(CultureInfo.InvariantCulture, request.SpmlRequest, ConfigurationProvider.WebServiceSection.LdapProvider.DomainName);
					}
					else
					{
						request.SpmlRequest = string.Format(CultureInfo.InvariantCulture, request.SpmlRequest, "all domains");
					}
				}
			}

			request.AuthType = AuthType.CurrentUser;

			return request;
		}

		private string? GetSelectedFileFullPath(string selectedRequestFileName)
		{
			try
			{
				var folder = Path.Combine(this.hostEnvironment.ContentRootPath, sampleRequestsFolderName);
				var selectedFileFullName = Path.Combine(folder, selectedRequestFileName);
				
				// GetFullPath collapses segments such as "..", so a name like ../x.xml resolves
				// outside the folder, fails the prefix test and is treated as a missing file.
				selectedFileFullName = Path.GetFullPath(selectedFileFullName);
				if (!selectedFileFullName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				{
					// the request file does not reside in the SampleRequests folder
					// treat it as if the file does not exist
					return null;
				}

				if (!System.IO.File.Exists(selectedFileFullName))
				{
					return null;
				}

				return selectedFileFullName;
			} catch(System.Security.SecurityException)
			{
				// Security and I/O failures also count as a missing file, which leaves SpmlRequest
				// unset.
				return null;
			} catch (IOException)
			{
				return null;
			}
		}

		private static string AddIndents(string response)
		{
			try
			{
				using var stringWriter = new MemoryStream();
				using var stringReader = new StringReader(response);
				var writerSettings = new XmlWriterSettings
				{
					Indent = true
				};
				using (var writer = XmlWriter.Create(stringWriter, writerSettings))
				using (var reader = XmlReader.Create(stringReader))
				{
					// MoveToContent skips the declaration and any leading comments or whitespace;
					// WriteNode then copies the root element and its attributes into the indenting
					// writer.
					reader.MoveToContent();
					writer.WriteNode(reader, defattr: true);
				}

				// The writer is disposed before this line, so its buffered output is already in
				// the stream when the bytes are decoded as UTF-8.
				return Encoding.UTF8.GetString(stringWriter.ToArray());
			}
			catch (XmlException)
			{
				// leave the response unchanged
				return response;
			}
		}

		/// <summary>
		/// Shadows System.Net.WebClient in this controller so that each HTTP request it creates
		/// allows Delegation-level impersonation of the caller.
		/// </summary>
		private class WebClient : System.Net.WebClient
		{
			protected override WebRequest GetWebRequest(Uri address)
			{
				var request = base.GetWebRequest(address);
				if (request is HttpWebRequest httpWebRequest)
				{
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'HttpWebRequest.ImpersonationLevel' is unsupported on: 'ios', 'maccatalyst', 'tvos'
					httpWebRequest.ImpersonationLevel = TokenImpersonationLevel.Delegation;
#pragma warning restore CA1416
				}

				return request;
			}
		}
	}
}
