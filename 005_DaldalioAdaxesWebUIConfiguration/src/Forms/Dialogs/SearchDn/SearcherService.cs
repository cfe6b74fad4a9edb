/*
 * Runs a directory search on two thread-pool workers and streams the entries it finds back through
 * a caller-supplied synchronization context. ProducerWorker reads the search iterator into a local
 * list and moves batches into a shared locked list. ConsumerWorker polls that list every 100 ms,
 * fills in display fields, and delivers each batch to the progress callback. The producer signals
 * the end through a volatile flag, after which the consumer drains what is left and calls the
 * completed callback with any captured exception. CancelAsync swaps in no-op callbacks and sets a
 * flag that both workers poll.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
   internal class SearcherService
   {
      /// <summary>
      /// Case-insensitive match of the current user's domain against managed domain names.
      /// </summary>
      private static readonly IEqualityComparer<String> cmp = StringComparer.OrdinalIgnoreCase;

      /// <summary>
      /// Defaults the scope to subtree; the internal constructor chains here and then overrides the
      /// scope.
      /// </summary>
      private SearcherService(
            IAdmService admServiceArg,
            String startFromDNArg,
            String searchFilterArg,
            SynchronizationContext contextArg,
            Action<List<DnItemData>> progressCallbackArg,
            SendOrPostCallback completedCallbackArg)
      {
         admService = admServiceArg;
         startFromDN = startFromDNArg;
         searchFilter = searchFilterArg;

         context = contextArg;

         progressCallback = progressCallbackArg;
         completedCallback = completedCallbackArg;

         searchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

         IsCompleted = false;
         IsCancelling = false;
      }

      internal SearcherService(
            IAdmService admServiceArg,
            String startFromDNArg,
            String searchFilterArg,
            SynchronizationContext contextArg,
            Action<List<DnItemData>> progressCallbackArg,
            SendOrPostCallback completedCallbackArg,
            
            ADS_SCOPEENUM searchScopeArg
            )
         : this(admServiceArg, startFromDNArg, searchFilterArg, contextArg, progressCallbackArg, completedCallbackArg)
      {
         searchScope = searchScopeArg;
      }

      internal bool IsCompleted
      { get; set; }

      protected bool IsCancelling
      { get; set; }

      /// <summary>
      /// Callbacks are replaced before the flag is set, so a delivery already queued on the context
      /// does nothing. After cancelling, the consumer returns on its next check without calling the
      /// completed callback.
      /// </summary>
      internal void CancelAsync()
      {
         progressCallback = voidProgressCallback;
         completedCallback = voidCompletedCallback;
         IsCancelling = true;
      }



      /// <summary>
      /// Queue order does not matter: the consumer only polls until the producer's flag is set.
      /// </summary>
      internal void StartAsync()
      {
         ThreadPool.QueueUserWorkItem(ConsumerWorker);
         ThreadPool.QueueUserWorkItem(ProducerWorker);
      }

      #region Unagmanaged calling thread

      private void ConsumerWorker(object state)
      {
         int consumerPendingCount = 0;
         List<DnItemData> data = null;
         // Must run while holding sharedBufferSynchObject. It copies and clears the shared list
         // and resets the miss counter.
         var sharedBufferMove = new Action(() =>
         {
            consumerPendingCount = 0;
            data = new List<DnItemData>(sharedBuffer);
            sharedBuffer.Clear();
         });

         while (true)
         {
            data = null;
            if (IsCancelling)
            {
               IsCompleted = true;
               return;
            }

            // The producer is finished, so a blocking lock is safe here. Any remainder is
            // delivered before leaving the loop for the completed callback.
            if (isProducerCompleted)
            {
               lock (sharedBufferSynchObject)
               {
                  sharedBufferMove();
               }

               if (data != null
                   && data.Count > 0)
               {
                  PassToUpper(Mode.Send, data);
               }

               IsCompleted = true;
               break;
            }

            // Non-blocking first, so the producer is not stalled. Misses accumulate until a move
            // succeeds. After 1001 misses in a row (roughly 100 s at the 100 ms sleep) the
            // consumer blocks and waits for the lock instead.
            if (Monitor.TryEnter(sharedBufferSynchObject))
            {
               sharedBufferMove();
               Monitor.Exit(sharedBufferSynchObject);
            }
            else
            {
               ++consumerPendingCount;
               if (consumerPendingCount > 1000)
               {
                  lock (sharedBufferSynchObject)
                  {
                     sharedBufferMove();
                  }
               }
            }

            if (data != null
                && data.Count > 0)
            {
               PassToUpper(Mode.Post, data);
            }
            
            // Polling interval; it also lets several producer results collect into one batch.
            Thread.Sleep(100);
         }

         // The callback is read once into a local so a concurrent CancelAsync cannot change it
         // between the null check and the call. The exception is null when the producer succeeded.
         SendOrPostCallback safeCompletedCallback = completedCallback;
         if (safeCompletedCallback != null)
         {
            context.Send(safeCompletedCallback, exception);
         }
      }



      private readonly object sharedBufferSynchObject = new object();

      private readonly List<DnItemData> sharedBuffer = new List<DnItemData>();

      private enum Mode
      {
         Send,
         Post
      }

      /// <summary>
      /// Derives name, canonical name and parent fields from each DN in place. Items with an empty
      /// DN are skipped here but are still delivered unchanged in the list. Both modes use Send, so
      /// the consumer blocks until the callback returns.
      /// </summary>
      private void PassToUpper(Mode mode, IList<DnItemData> data)
      {
      
         DN dn;
         foreach (DnItemData item in data)
         {
            if (String.IsNullOrEmpty(item.Dn))
               continue;

            try
            {
               dn = new DN(item.Dn);
               item.Name = Helper.GetLeafCanonical(dn);
               item.Canonical = Helper.GetCanonical(dn);

               dn = dn.Parent;
               item.ParentDn = dn.ToString();
               item.ParentCanonical = Helper.GetCanonical(dn);
            }
            catch (Exception)
            {
               // If the DN cannot be parsed, or has no usable parent, all four fields fall back to
               // the raw DN string.
               item.Name = item.Dn;
               item.Canonical = item.Dn;
               item.ParentDn = item.Dn;
               item.ParentCanonical = item.Dn;
            }
         }
         if (Mode.Post == mode)
         {
            context.Send(SafeCallProgressCallback, data);
         }
         else
         {
            context.Send(SafeCallProgressCallback, data);
         }

      }

      /// <summary>
      /// Runs on the context's thread. It rechecks cancellation there, and exceptions from the
      /// callback are swallowed so delivery of later batches continues.
      /// </summary>
      private void SafeCallProgressCallback(object state)
      {
         if (IsCancelling) return;
         if (context == null) return;

         Action<List<DnItemData>> action = progressCallback;
         if (action == null) return;

         var safeState = state as List<DnItemData>;
         if (safeState == null) return;


         try
         {
            action(safeState);
         }
         catch (Exception)
         {
            
         }
      }

      private void ProducerWorker(object state)
      {
         var hasAnyObjectToShow = false;

         // Preallocated so large result sets avoid repeated list growth.
         var localBuffer = new List<DnItemData>(60000);
         try
         {
            
            var seacher = Helper.GetSearcher(admService, startFromDN, searchFilter, searchScope);

            using (IAdmSearchResultIterator enumerator = seacher.ExecuteSearch())
            {
               int doubleSpleepCount = 0;
               
               while (!IsCancelling)
               {
                  // A false result while the search is still running means no results are ready
                  // yet. The producer waits 10 ms per try and gives up after 101 consecutive empty
                  // polls (about one second). Any returned result resets the counter.
                  bool needToContinue = enumerator.MoveNext();
                  
                  if (!needToContinue)
                  {
                     if (enumerator.IsSearchCompleted) break;
                     if (doubleSpleepCount > 100) break;
                     Thread.Sleep(10);
                     ++doubleSpleepCount;
                     continue;
                  }
                  doubleSpleepCount = 0;
                  AdmSearchResult brach = enumerator.Current;

                  var dataItem = new DnItemData(brach.AdsPath.DN, brach.ObjectType);
                  Thread.MemoryBarrier();
                  localBuffer.Add(dataItem);

                  hasAnyObjectToShow = true;
                  
                  Thread.MemoryBarrier();
                  // Same pattern as the consumer: results are flushed whenever the lock is free.
                  // If more than 1000 items pile up locally, the producer blocks to hand them
                  // over.
                  if (Monitor.TryEnter(sharedBufferSynchObject))
                  {
                     sharedBuffer.AddRange(localBuffer);
                     Thread.MemoryBarrier();
                     Monitor.Exit(sharedBufferSynchObject);
                     localBuffer.Clear();
                  }
                  else
                  {
                     if (localBuffer.Count > 1000)
                     {
                        lock (sharedBufferSynchObject)
                        {
                           sharedBuffer.AddRange(localBuffer);
                        }

                        localBuffer.Clear();
                     }
                  }
               }
            }

            // Whatever is still local after cancellation, completion or the empty-poll limit is
            // flushed before the flag is set.
            if (localBuffer.Count > 0)
            {
               lock (sharedBufferSynchObject)
               {
                  sharedBuffer.AddRange(localBuffer);
               }

               localBuffer.Clear();
            }

            // When nothing was found, this check may throw. The catch below stores that exception
            // for the completed callback.
            if (!hasAnyObjectToShow)
               CheckCurrentUserAndManagedDomains();
         }
         catch (Exception exc)
         {
            exception = exc;
         }
         finally
         {
            // Runs in finally so the consumer always stops polling, even when the search failed.
            isProducerCompleted = true;
         }

      }

      /// <summary>
      /// Returns quietly if the current user's domain is one of the managed domains. Otherwise it
      /// searches from the parent of the start DN and returns if that yields a result. If that
      /// search finds nothing or fails, it throws a localized error naming the user's domain. If no
      /// identity is returned, nothing is checked.
      /// </summary>
      private void CheckCurrentUserAndManagedDomains()
      {
         var ident = WindowsIdentity.GetCurrent(TokenAccessLevels.Read);
         if (null != ident)
         {
            String currentUser = ident.Name;
            var cracker = new PrincipalCracker(currentUser);
            String currentDomainUserName = cracker.NormalizedDomainName;

            IADsCollection managedDomains = admService.GetManagedDomains();
            foreach (IAdmManagedDomainInfo managedDomain in managedDomains)
            {
               if (cmp.Equals(currentDomainUserName, managedDomain.Name))
                  return;
            }
            
            {
               String currentStartFromDn = startFromDN;
               {
                  try
                  {
                     DN dn = new DN(currentStartFromDn);
                     dn = dn.Parent;
                     currentStartFromDn = dn.ToString();

                     var searcher = Helper.GetSearcher(admService, currentStartFromDn, searchFilter,
                                                       searchScope);
                     using (IAdmSearchResultIterator enumerator = searcher.ExecuteSearch())
                     {
                        if (enumerator.MoveNext())
                           return;

                        // Waits with no timeout for the search to finish, then tries MoveNext once
                        // more.
                        while (!enumerator.IsSearchCompleted)
                        {
                           Thread.Sleep(10);
                        }

                        if (enumerator.MoveNext())
                           return;
                     }
                  }
                  catch { }
                  {
                     // Sets the worker thread's culture so the resource string and the formatting
                     // use the configured culture.
                     Thread.CurrentThread.CurrentCulture = (CultureInfo)GlobalFlags.CurrentCulture.Clone();
                     Thread.CurrentThread.CurrentUICulture = (CultureInfo)GlobalFlags.CurrentCulture.Clone();
                     string error = string.Format(CultureInfo.CurrentCulture,
                               SearchDn.Resources.Strings.UnableToBrowseADErrorText,
                               currentDomainUserName);
                     throw new InvalidOperationException(error);
                  }
               }
            }
         }
      }
      #endregion

      
      private readonly IAdmService admService;
      private readonly String startFromDN;
      private readonly String searchFilter;
      private readonly SynchronizationContext context;

      private Action<List<DnItemData>> progressCallback;
      private SendOrPostCallback completedCallback;

      /// <summary>
      /// Written only by the producer and read by the consumer. It is volatile so the consumer's
      /// poll sees the update.
      /// </summary>
      private volatile bool isProducerCompleted;
      /// <summary>
      /// Set by the producer before the completion flag, and read by the consumer only after seeing
      /// that flag.
      /// </summary>
      private Exception exception;

      private readonly ADS_SCOPEENUM searchScope;

      /// <summary>
      /// No-op callbacks installed by CancelAsync, so callers are not invoked after cancellation.
      /// </summary>
      private static readonly Action<List<DnItemData>> voidProgressCallback = _ => { };
      private static readonly SendOrPostCallback voidCompletedCallback = _ => { };
      }
}
