/*
 * Deletes a directory object together with its whole subtree over an LdapConnection. It first
 * sends one delete request carrying the tree-delete control. If the server rejects that, it lists
 * the object's immediate children and deletes each one recursively by the same method. It repeats
 * the listing until one comes back empty, then resends the original delete. An object that turns
 * out not to exist is treated as already deleted, so deleting twice does not fail.
 */
namespace Daldalio.Adaxes.Ldap
{
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using System;
    using System.DirectoryServices.Protocols;

    /// <summary>
    /// Use this class to perform a tree deletion.
    /// </summary>
    internal class LdapDeleteObjectHelper
    {
        private readonly LdapConnection connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="LdapDeleteObjectHelper"/> class.
        /// </summary>
        /// <param name="connection">
        /// The ldap connection.
        /// </param>
        public LdapDeleteObjectHelper(LdapConnection connection)
        {
            this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        /// <summary>
        /// Delete the object and all of its descendants.
        /// </summary>
        /// <param name="objectDN">
        /// The distinguished name of the object to delete.
        /// </param>
        public void DeleteObject(string objectDN)
        {
            try
            {
                var deleteRequest = new DeleteRequest(objectDN);
                // The tree-delete control asks the server to remove the object and all its
                // descendants in one operation.
                deleteRequest.Controls.Add(new TreeDeleteControl());

                try
                {
                    this.connection.SendRequest(deleteRequest);
                }
                catch (DirectoryException)
                {
                    // If the tree deletion did not succeed, delete the children one by one and retry.
                    SearchResultEntryCollection entries = null;
                    // This loops because the server's size limit can cut a listing short. Each
                    // pass deletes the children it got and searches again, stopping only when a
                    // search returns no entries.
                    do
                    {
                        SearchResponse response;
                        try
                        {
                            var searchRequest = new SearchRequest();
                            searchRequest.DistinguishedName = objectDN;
                            searchRequest.Filter = "(objectClass=*)";
                            searchRequest.Scope = SearchScope.OneLevel;
                            // Requesting attribute "1.1" returns no attributes, since only each
                            // child's distinguished name is needed.
                            searchRequest.Attributes.Add("1.1");
                            response = (SearchResponse)this.connection.SendRequest(searchRequest);
                        }
                        catch (DirectoryOperationException ex)
                        {
                            DirectoryResponse res = ex.Response;
                            // Only a size-limit error is tolerated, because its partial response
                            // still carries the entries returned so far.
                            if (res == null || res.ResultCode != ResultCode.SizeLimitExceeded)
                            {
                                throw;
                            }

                            response = ex.Response as SearchResponse;
                        }

                        if (response != null)
                        {
                            entries = response.Entries;
                            foreach (SearchResultEntry entry in entries)
                            {
                                // Recursion gives each child the same tree-delete-then-fallback
                                // treatment, working down to the leaves.
                                this.DeleteObject(entry.DistinguishedName);
                            }
                        }
                    }
                    while (entries != null && entries.Count > 0);

                    this.connection.SendRequest(deleteRequest);
                }
            }
            catch (DirectoryException e)
            {
                var exception = new DirectoryErrorExceptionBuilder(e, this.connection).CreateException();
                // A missing object, such as one already removed in another branch, counts as
                // success. Any other error rethrows the original DirectoryException, not the built
                // one.
                if (exception.ErrorCode != ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
                {
                    throw;
                }
            }
        }
    }
}
