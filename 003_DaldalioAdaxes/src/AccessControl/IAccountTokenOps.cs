/*
 * Manages named account tokens: create with an optional expiry, read one or all, delete one or
 * all.
 */
using System;

namespace Daldalio.Adaxes.AccessControl
{
    public interface IAccountTokenOps
    {
        string CreateToken(string name, string description, DateTime? expiresAt);

        AccountToken GetToken(string name);

        AccountToken[] GetAllTokens();

        void DeleteToken(string name);

        void DeleteAllTokens();
    }
}
