/*
 * Defines a list view request whose body has one required Guid field, CopyFrom, which the Required
 * data annotation checks.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ListView.Api
{
    /// <exclude/>
    public class CopySelectionFromRequest : ListViewRequestBase<CopySelectionFromRequest.CopySelectionFromRequestBody>
    {
        public class CopySelectionFromRequestBody
        {
            [Required]
            public Guid CopyFrom { get; set; }
        }
    }
}
