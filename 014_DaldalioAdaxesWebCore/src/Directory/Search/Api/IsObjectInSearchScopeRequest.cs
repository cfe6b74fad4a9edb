/*
 * Carries a directory object and a search scope, both required, for asking whether the object lies
 * inside that scope.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using WebUi = Daldalio.Adaxes.Web.Core;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

public class IsObjectInSearchScopeRequest : IRequest<bool>
{
    private readonly DirectoryObjectKey directoryObject;
    private readonly DirectorySearchScopeDto searchScope;

    /// <summary>
    /// Both values are stored as given, with no checks here.
    /// </summary>
    public IsObjectInSearchScopeRequest(DirectoryObjectKey directoryObject, DirectorySearchScopeDto searchScope)
    {
        this.directoryObject = directoryObject;
        this.searchScope = searchScope;
    }

    [Required]
    public DirectoryObjectKey DirectoryObject => this.directoryObject;

    [Required]
    public DirectorySearchScopeDto SearchScope => this.searchScope;
}
