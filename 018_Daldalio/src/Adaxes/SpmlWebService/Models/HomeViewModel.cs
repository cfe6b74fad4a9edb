/*
 * Holds the data behind a page that sends SPML requests to a provider and shows the reply. Sample
 * requests are copied from groups into SpmlRequestGroupInfo and SpmlRequestInfo items, and the
 * item whose file name matches the current selection is flagged as Selected. SendRequestModel
 * carries the form fields, and UsernameRequiredAttribute makes Username mandatory only for custom
 * authentication.
 */
using Daldalio.Spml2Library.Messages.Core;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.SpmlWebService.Models
{
    public class HomeViewModel
    {
        public Exception Error { get; set; }
        /// <summary>
        /// Get-only and created empty, so callers fill it by adding groups rather than replacing
        /// the list.
        /// </summary>
        public IList <SpmlRequestGroupInfo> SampleRequestGroups { get; } = new List<SpmlRequestGroupInfo>();
        public SendRequestModel Request { get; set; }
        public string SelectedRequestFile { get; set; }
        public string Response { get; set; }
        public string ProductName { get; set; }
        public string ProductSiteUrl { get; set; }
    }

    public class SendRequestModel
    {
        [Required(ErrorMessageResourceType = typeof(Resources.Strings), ErrorMessageResourceName = "RequiredFieldMessageShort")]
        public string ProviderUri { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources.Strings), ErrorMessageResourceName = "RequiredFieldMessageShort")]
        public string SpmlRequest { get; set; }
        public string SoapAction { get; set; }

        public AuthType AuthType { get; set; }

        [Adaxes.SpmlWebService.Models.UsernameRequired]
        public string Username { get; set; }
        public string Password { get; set; }

        public bool AdvancedParamsVisible { get; set; }
    }

    public class SpmlRequestGroupInfo
    {
        public string Name { get; set; }
        public IList<SpmlRequestInfo> Requests { get; } = new List<SpmlRequestInfo>();

        public SpmlRequestGroupInfo(SampleSpmlRequestGroup group, string selectedRequest)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(group, nameof(group));

            Name = group.Name;
            foreach (SampleSpmlRequest request in group.Requests)
            {
                bool isSelected = false;
                // A null or empty selection leaves every request unselected; otherwise the match
                // ignores case, so "Add.xml" selects a sample stored as "add.XML", and duplicates
                // with the same file name are all flagged.
                if (!String.IsNullOrEmpty(selectedRequest))
                {
                    isSelected = StringComparer.OrdinalIgnoreCase.Equals(request.FileName, selectedRequest);
                }

                Requests.Add(new SpmlRequestInfo(request)
                {
                    Selected = isSelected
                });
            }
        }
    }
    
    public class SpmlRequestInfo
    {
        public bool Selected { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }

        public SpmlRequestInfo(SampleSpmlRequest request)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(request, nameof(request));

            // Value carries the file name, which is the key SpmlRequestGroupInfo compares against
            // the selected request; Text is the display name.
            Value = request.FileName;
            Text = request.Name;
        }
    }

    sealed public class UsernameRequiredAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(validationContext, nameof(validationContext));

            string username = (string)value;
            // The rule depends on the sibling AuthType, so it reads the whole model; the cast
            // means the attribute works only on SendRequestModel properties, and a null or empty
            // username fails only when AuthType is Custom.
            SendRequestModel vm = (SendRequestModel)validationContext.ObjectInstance;
            if (vm.AuthType == AuthType.Custom && String.IsNullOrEmpty(username) )
            {
                return new ValidationResult(Resources.Strings.RequiredFieldMessageShort);
            }

            return ValidationResult.Success;
        }
    }
}
