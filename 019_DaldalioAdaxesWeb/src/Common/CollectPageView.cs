using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// The page of a <see cref="CollectView"/>: reads the request state from the real page and
    /// records what is done to the page (title, displayed results, query string state clients)
    /// until <see cref="PassChanges(IPage)"/> applies it to the real page.
    /// </summary>
    public class CollectPageView : CollectView, IPage
    {
        #region Fields

        private readonly IPage prototype;
        private string title;
        private bool titleChanged;
        // Single and batch results in the order they were displayed.
        private readonly List<object> displayedResults = new List<object>();
        private readonly List<IQueryStringStateClient> queryStringStateClients = new List<IQueryStringStateClient>();

        #endregion Fields

        #region Construction

        public CollectPageView(CollectView owner, IPage prototype)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            this.prototype = prototype;
            // The page shares the owner's context, which the owner passes on itself.
            Context = owner.Context;
            Page = this;
            Visible = prototype.Visible;
            title = prototype.Title;
        }

        #endregion Construction

        #region IPage specification

        public bool IsPostBack
        {
            get { return prototype.IsPostBack; }
        }

        public bool IsInAsyncPostBack
        {
            get { return prototype.IsInAsyncPostBack; }
        }

        public string AsyncPostBackSourceElementID
        {
            get { return prototype.AsyncPostBackSourceElementID; }
        }

        public bool IsValid
        {
            get { return prototype.IsValid; }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                titleChanged = true;
            }
        }

        public string Url
        {
            get { return prototype.Url; }
        }

        public void DisplayResult(OperationResult operationResult)
        {
            displayedResults.Add(operationResult);
        }

        public void DisplayResult(BatchOperationResult batchOperationResult)
        {
            displayedResults.Add(batchOperationResult);
        }

        public IControl LoadControl(string controlPath)
        {
            return prototype.LoadControl(controlPath);
        }

        public void RegisterRequiresQueryStringState(IQueryStringStateClient client)
        {
            queryStringStateClients.Add(client);
        }

        #endregion IPage specification

        #region Methods

        /// <summary>
        /// Applies the recorded title, query string state clients and results to the real page.
        /// </summary>
        public void PassChanges(IPage targetPage)
        {
            if (targetPage == null)
                throw new ArgumentNullException("targetPage");

            if (titleChanged)
                targetPage.Title = title;
            foreach (IQueryStringStateClient client in queryStringStateClients)
                targetPage.RegisterRequiresQueryStringState(client);
            foreach (object result in displayedResults)
            {
                BatchOperationResult batchResult = result as BatchOperationResult;
                if (batchResult != null)
                    targetPage.DisplayResult(batchResult);
                else
                    targetPage.DisplayResult((OperationResult)result);
            }
        }

        #endregion Methods
    }
}
