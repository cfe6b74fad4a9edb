/*
 * Holds a help link as an immutable pair of URI and title; the constructor rejects null or empty
 * values for both, so neither property is ever empty.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class HelpArticleInfo
    {
        private string uri;
        private string title;

        public HelpArticleInfo(string uri, string title)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(uri, "uri");
            ExceptionHelper.ThrowIfNullOrEmpty(title, "title");
            this.uri = uri;
            this.title = title;
        }

        public string Uri
        {
            get { return this.uri; }
        }

        public string Title
        {
            get { return this.title; }
        }
    }
}
