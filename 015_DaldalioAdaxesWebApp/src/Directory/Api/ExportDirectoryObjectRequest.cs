/*
 * Describes exporting one directory object to a report document: the document options, a title and
 * the fields to include. All three are fixed in the constructor, exposed read-only and marked
 * required, so model validation rejects null values.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
  public class ExportDirectoryObjectRequest
    : DirectoryObjectRequestBase
  {
    private readonly ReportDocumentOptions documentOptions;
    private readonly string title;
    private readonly string[] fields;

    public ExportDirectoryObjectRequest(DirectoryObjectKey directoryObject,
      ReportDocumentOptions documentOptions, string title, string[] fields)
      : base(directoryObject)
    {
      this.documentOptions = documentOptions;
      this.title = title;
      this.fields = fields;
    }

    [Required]
    public ReportDocumentOptions DocumentOptions
    {
      get { return documentOptions; }
    }

    [Required]
    public string Title
    {
      get { return title; }
    }
    /// <summary>
    /// The array is returned as stored, so a caller that changes its elements changes the request
    /// too.
    /// </summary>
    [Required]
    public string[] Fields
    {
      get { return fields; }
    }
  }
}
