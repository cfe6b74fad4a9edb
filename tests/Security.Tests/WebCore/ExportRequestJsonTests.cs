/*
 * Builds the REST web app with BuildApp and takes the System.Text.Json options MVC was configured
 * with. It then reads an export request body whose document names the type Csv. The test checks
 * that the body becomes a DocumentCsvDto carrying its column and multi-value separators.
 */
using System.Text.Json;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.Export.Api;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Security.Tests.WebCore
{
    /// <summary>
    /// An export request's body, read with the JSON options BuildApp gives the REST web app,
    /// carries its document as the class its Type names, with that format's settings.
    /// </summary>
    public class ExportRequestJsonTests
    {
        [Fact]
        public void ExportRequest_ReadsCsvDocumentSettings()
        {
            // The app is built but never started; only its MVC JSON options are taken from the
            // service provider below.
            var app = WebApplication.CreateBuilder().BuildApp(options =>
            {
                options.JsonSerializer.Converters = [new EnumJsonConverterFactory()];
                options.InitAdaxesServiceMiddlewareType = typeof(RestApiInitAdaxesServiceMiddleware);
                options.AutofacModules.Add(new InfrastructureModule());
            });
            var json = app.Services.GetRequiredService<IOptions<Microsoft.AspNetCore.Mvc.JsonOptions>>().Value.JsonSerializerOptions;

            // The "type":"Csv" inside document should pick the concrete DTO; if the options lost
            // that handling, Document would not be a DocumentCsvDto and the IsType check below
            // would fail.
            var request = JsonSerializer.Deserialize<ExportRequest>(
                """{"data":{"type":"Root"},"document":{"type":"Csv","columnSeparator":";","multiValueSeparator":"|"}}""", json)!;

            var csv = Assert.IsType<DocumentCsvDto>(request.Document);
            Assert.Equal(";", csv.ColumnSeparator);
            Assert.Equal("|", csv.MultiValueSeparator);
        }
    }
}
