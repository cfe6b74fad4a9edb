/*
 * Keeps a set of controls whose state lives in the URL query string and moves that state in and
 * out of them. Registering a control loads its state from the request query string given to the
 * constructor right away. LoadAsyncNavigationState later reloads every registered control from a
 * supplied collection, and SaveState collects their state into a collection. A control with a null
 * key reads and writes the root collection directly. A control with a key has its values packed
 * into one string stored under that key and unpacked on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
   internal sealed class QueryStringStateManager
   {
      private NameValueCollection _requestQueryString;
      /// <summary>
      /// Membership follows the clients' own equality, so the same instance can be registered only
      /// once.
      /// </summary>
      private HashSet<IQueryStringStateClient> _clients = new HashSet<IQueryStringStateClient>();

      public QueryStringStateManager(NameValueCollection requestQueryString)
      {
         if (requestQueryString == null)
         {
            throw new ArgumentNullException("requestQueryString");
         }

         _requestQueryString = requestQueryString;
      }

      public void RegisterClient(IQueryStringStateClient client)
      {
         if (client == null)
         {
            throw new ArgumentNullException("client");
         }

         // Add returns false when the client is already in the set, so a second registration
         // throws instead of loading its state twice.
         if (!_clients.Add(client))
         {
            throw new ArgumentException(Strings.ErrorControlRegistered, "client");
         }

         // Loading happens at registration with forAsyncNavigation false, so the client's key must
         // already be set when it is registered.
         LoadControlState(client, _requestQueryString, false);
      }

      public void LoadAsyncNavigationState(NameValueCollection state)
      {
         if (state == null)
         {
            throw new ArgumentNullException("state");
         }

         foreach (IQueryStringStateClient client in _clients)
         {
            LoadControlState(client, state, true);
         }
      }

      public void SaveState(NameValueCollection state, bool forAsyncNavigation)
      {
         if (state == null)
         {
            throw new ArgumentNullException("state");
         }

         foreach (IQueryStringStateClient client in _clients)
         {
            if (client.QueryStringControlKey == null)
            {
               // Put all the client's properties into query string's root
               client.SaveQueryStringState(state, forAsyncNavigation);
            }
            else
            {
               // Put all the client's properties inside a child group
               NameValueCollection clientState = new NameValueCollection();
               client.SaveQueryStringState(clientState, forAsyncNavigation);
               // The client's whole nested collection becomes one string value, so any root-level
               // value already stored under the same key is replaced.
               state[client.QueryStringControlKey] = QueryStringUtils.ConvertQueryStringToString(clientState);
            }
         }
      }

      private static void LoadControlState(IQueryStringStateClient control, NameValueCollection state, bool forAsyncNavigation)
      {
         if (control.QueryStringControlKey == null)
         {
            // Load all the client properties from query string's root
            control.LoadQueryStringState(state, forAsyncNavigation);
            return;
         }

         // Client's properties are under a child group
         string clientState = state[control.QueryStringControlKey];
         // The indexer returns null when the key is absent, and that null goes to ParseQueryString
         // unchanged.
         NameValueCollection clientStateCollection = QueryStringUtils.ParseQueryString(clientState);
         control.LoadQueryStringState(clientStateCollection, forAsyncNavigation);
      }
   }
}
