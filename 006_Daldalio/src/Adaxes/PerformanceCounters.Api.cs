/*
 * Manages one single-instance Windows performance counter category holding nine counters: a
 * running total and a per-second rate each for remote objects, emails, LDAP requests and pipeline
 * commands, plus a count of pooled LDAP connections. Register creates the category from
 * GetCounterCreationData, and Revoke deletes it; each checks CategoryExists first. Startup opens
 * writable handles to every counter and zeroes them, and Shutdown disposes them and nulls the
 * fields. Counting code goes through IncrementCounter and DecrementCounter, which skip null
 * counters, so counting does nothing when Startup found no category or after Shutdown has run.
 */
using System;
using System.Diagnostics;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes
{
    internal static class PerformanceCounters
    {
        #region | Properties |

        /// <summary>
        /// Register, Revoke, CategoryExists and every counter opened in Startup use this one name,
        /// so after a rename Revoke no longer removes a category registered under the old name.
        /// </summary>
        const string CategoryName = "Daldalio Adaxes";

        #region      + RemoteObjectsCreated

        /// <summary>
        /// This field and the eight like it stay null until Startup succeeds and return to null in
        /// Shutdown, so the public properties can hand out null.
        /// </summary>
        private static PerformanceCounter remoteObjectsCreated;

        public static PerformanceCounter RemoteObjectsCreated
        {
            get { return PerformanceCounters.remoteObjectsCreated; }
        }

        #endregion  + RemoteObjectsCreated


        #region      + RemoteObjectsCreatedPerSecond

        private static PerformanceCounter remoteObjectsCreatedPerSecond;

        public static PerformanceCounter RemoteObjectsCreatedPerSecond
        {
            get { return PerformanceCounters.remoteObjectsCreatedPerSecond; }
        }

        #endregion  + RemoteObjectsCreatedPerSecond


        #region      + EmailsSent

        private static PerformanceCounter emailsSent;

        public static PerformanceCounter EmailsSent
        {
            get { return PerformanceCounters.emailsSent; }
        }

        #endregion  + EmailsSent


        #region      + EmailsSentPerSecond

        private static PerformanceCounter emailsSentPerSecond;

        public static PerformanceCounter EmailsSentPerSecond
        {
            get { return PerformanceCounters.emailsSentPerSecond; }
        }

        #endregion  + EmailsSentPerSecond


        #region      + LdapRequestsSent

        private static PerformanceCounter ldapRequestsSent;

        public static PerformanceCounter LdapRequestsSent
        {
            get { return ldapRequestsSent; }
        }

        #endregion  + LdapRequestsSent


        #region      + LdapRequestsSentPerSecond

        private static PerformanceCounter ldapRequestsSentPerSecond;

        public static PerformanceCounter LdapRequestsSentPerSecond
        {
            get { return PerformanceCounters.ldapRequestsSentPerSecond; }
        }

        #endregion  + LdapRequestsSentPerSecond


        #region      + CommandsWentThroughPipeline

        private static PerformanceCounter commandsWentThroughPipeline;

        public static PerformanceCounter CommandsWentThroughPipeline
        {
            get { return PerformanceCounters.commandsWentThroughPipeline; }
        }

        #endregion  + CommandsWentThroughPipeline


        #region      + CommandsWentThroughPipelinePerSecond

        private static PerformanceCounter commandsWentThroughPipelinePerSecond;

        public static PerformanceCounter CommandsWentThroughPipelinePerSecond
        {
            get { return PerformanceCounters.commandsWentThroughPipelinePerSecond; }
        }

        #endregion  + CommandsWentThroughPipelinePerSecond


        #region      + LdapConnectionsInThePool

        private static PerformanceCounter ldapConnectionsInThePool;

        public static PerformanceCounter LdapConnectionsInThePool
        {
            get { return PerformanceCounters.ldapConnectionsInThePool; }
        }

        #endregion  + LdapConnectionsInThePool

        #endregion


        #region | Methods |

        /// <summary>
        /// Accepts null so that call sites don't have to check whether Startup opened the counters.
        /// </summary>
        public static void DecrementCounter(PerformanceCounter? counter)
        {
            if (counter != null)
            {
                counter.Decrement();
            }
        }


        /// <summary>
        /// For a per-second counter, Increment adds one count and the reader derives the rate from
        /// the change between samples, so the same call serves both the totals and the rate
        /// counters.
        /// </summary>
        public static void IncrementCounter(PerformanceCounter? counter)
        {
            if (counter != null)
            {
                counter.Increment();
            }
        }

        #endregion


        #region | Internal Methods |

        /// <summary>
        /// When the category is missing, Startup logs an entry and returns, and all nine fields
        /// stay null.
        /// </summary>
        public static void Startup()
        {
            if (!PerformanceCounters.CategoryExists)
            {
                Logger.Log(2516);
                return;
            }
            // create and reset each counter
            PerformanceCounters.remoteObjectsCreated = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                              PerformanceCountersStrings.RemoteObjectsCreated_Name,
                                                                              false);
            // Zeroing RawValue starts each counter at zero for this run instead of at whatever
            // value the shared counter already holds.
            PerformanceCounters.remoteObjectsCreated.RawValue = 0;

            // The false argument opens each counter writable, which Increment, Decrement and
            // setting RawValue require.
            PerformanceCounters.remoteObjectsCreatedPerSecond = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                                       PerformanceCountersStrings.RemoteObjectsCreatedPerSecond_Name,
                                                                                       false);
            PerformanceCounters.remoteObjectsCreatedPerSecond.RawValue = 0;
            PerformanceCounters.emailsSent = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                    PerformanceCountersStrings.EmailsSent_Name, false);
            PerformanceCounters.emailsSent.RawValue = 0;

            PerformanceCounters.emailsSentPerSecond = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                             PerformanceCountersStrings.EmailsSentPerSecond_Name,
                                                                             false);
            PerformanceCounters.emailsSentPerSecond.RawValue = 0;
            PerformanceCounters.ldapRequestsSent = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                          PerformanceCountersStrings.LdapRequestsSent_Name,
                                                                          false);
            PerformanceCounters.ldapRequestsSent.RawValue = 0;

            PerformanceCounters.ldapRequestsSentPerSecond = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                                   PerformanceCountersStrings.LdapRequestsSentPerSecond_Name,
                                                                                   false);
            PerformanceCounters.ldapRequestsSentPerSecond.RawValue = 0;
            PerformanceCounters.commandsWentThroughPipeline = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                                     PerformanceCountersStrings.CommandsWentThroughPipeline_Name,
                                                                                     false);
            PerformanceCounters.commandsWentThroughPipeline.RawValue = 0;

            PerformanceCounters.commandsWentThroughPipelinePerSecond = new PerformanceCounter(
                PerformanceCounters.CategoryName,
                PerformanceCountersStrings.CommandsWentThroughPipelinePerSecond_Name,
                false);
            PerformanceCounters.commandsWentThroughPipelinePerSecond.RawValue = 0;
            // If a name is missing from the registered category, the constructor throws, so the
            // fields opened before it stay set and the ones after it stay null.
            PerformanceCounters.ldapConnectionsInThePool = new PerformanceCounter(PerformanceCounters.CategoryName,
                                                                                  PerformanceCountersStrings.LdapConnectionsInThePool_Name,
                                                                                  false);
            PerformanceCounters.ldapConnectionsInThePool.RawValue = 0;
        }


        /// <summary>
        /// Can be called when Startup never ran or returned early, because FreeObject passes over
        /// null fields.
        /// </summary>
        public static void Shutdown()
        {
            FreeObject(ref PerformanceCounters.remoteObjectsCreated);
            FreeObject(ref PerformanceCounters.remoteObjectsCreatedPerSecond);
            FreeObject(ref PerformanceCounters.emailsSent);
            FreeObject(ref PerformanceCounters.emailsSentPerSecond);
            FreeObject(ref PerformanceCounters.ldapRequestsSent);
            FreeObject(ref PerformanceCounters.ldapRequestsSentPerSecond);
            FreeObject(ref PerformanceCounters.commandsWentThroughPipeline);
            FreeObject(ref PerformanceCounters.commandsWentThroughPipelinePerSecond);
            FreeObject(ref PerformanceCounters.ldapConnectionsInThePool);
        }


        /// <summary>
        /// Because nothing happens when the category already exists, a counter added to
        /// GetCounterCreationData reaches a machine only after Revoke and Register run again.
        /// </summary>
        internal static void Register()
        {
            if (!PerformanceCounters.CategoryExists)
            {
                PerformanceCounterCategory.Create(PerformanceCounters.CategoryName,
                                                  PerformanceCountersStrings.AdaxesCategoryDescription,
                                                  PerformanceCounterCategoryType.SingleInstance,
                                                  PerformanceCounters.GetCounterCreationData());
            }
        }


        /// <summary>
        /// Deleting the category removes all nine counters at once.
        /// </summary>
        internal static void Revoke()
        {
            if (PerformanceCounters.CategoryExists)
            {
                PerformanceCounterCategory.Delete(PerformanceCounters.CategoryName);
            }
        }

        #endregion


        #region | Nonpublic Methods |

        /// <summary>
        /// Any exception from Exists counts as no category, so Startup then logs and skips,
        /// Register tries to create the category, and Revoke does nothing.
        /// </summary>
        private static bool CategoryExists
        {
            get
            {
                try
                {
                    return PerformanceCounterCategory.Exists(PerformanceCounters.CategoryName);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Every CounterName here must match a name that Startup opens. NumberOfItems64 entries
        /// hold the running totals, and RateOfCountsPerSecond64 entries hold counts that a
        /// monitoring tool turns into rates per second.
        /// </summary>
        private static CounterCreationDataCollection GetCounterCreationData()
        {
            CounterCreationDataCollection ccdc = new CounterCreationDataCollection();
            CounterCreationData ccd = new CounterCreationData();
            // Remote objects created
            // The counter type is the x64-compliant PERF_COUNTER_RAWCOUNT
            ccd.CounterName = PerformanceCountersStrings.RemoteObjectsCreated_Name;
            ccd.CounterHelp = PerformanceCountersStrings.RemoteObjectsCreated_Help;
            ccd.CounterType = PerformanceCounterType.NumberOfItems64;
            ccdc.Add(ccd);

            // Remote objects created per second
            // The counter type is the x64-compliant PERF_COUNTER_COUNTER
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.RemoteObjectsCreatedPerSecond_Name;
            ccd.CounterHelp = PerformanceCountersStrings.RemoteObjectsCreatedPerSecond_Help;
            ccd.CounterType = PerformanceCounterType.RateOfCountsPerSecond64;
            ccdc.Add(ccd);


            // Emails sent
            // The counter type is the x64-compliant PERF_COUNTER_RAWCOUNT
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.EmailsSent_Name;
            ccd.CounterHelp = PerformanceCountersStrings.EmailsSent_Help;
            ccd.CounterType = PerformanceCounterType.NumberOfItems64;
            ccdc.Add(ccd);


            // Emails sent per second
            // The counter type is the x64-compliant PERF_COUNTER_COUNTER
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.EmailsSentPerSecond_Name;
            ccd.CounterHelp = PerformanceCountersStrings.EmailsSentPerSecond_Help;
            ccd.CounterType = PerformanceCounterType.RateOfCountsPerSecond64;
            ccdc.Add(ccd);


            // LDAP requests sent
            // The counter type is the x64-compliant PERF_COUNTER_RAWCOUNT
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.LdapRequestsSent_Name;
            ccd.CounterHelp = PerformanceCountersStrings.LdapRequestsSent_Help;
            ccd.CounterType = PerformanceCounterType.NumberOfItems64;
            ccdc.Add(ccd);


            // LDAP requests sent per second
            // The counter type is the x64-compliant PERF_COUNTER_COUNTER
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.LdapRequestsSentPerSecond_Name;
            ccd.CounterHelp = PerformanceCountersStrings.LdapRequestsSentPerSecond_Help;
            ccd.CounterType = PerformanceCounterType.RateOfCountsPerSecond64;
            ccdc.Add(ccd);


            // Commands in pipelines invoked
            // The counter type is the x64-compliant PERF_COUNTER_RAWCOUNT
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.CommandsWentThroughPipeline_Name;
            ccd.CounterHelp = PerformanceCountersStrings.CommandsWentThroughPipeline_Help;
            ccd.CounterType = PerformanceCounterType.NumberOfItems64;
            ccdc.Add(ccd);


            // Commands in pipelines invoked per second
            // The counter type is the x64-compliant PERF_COUNTER_COUNTER
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.CommandsWentThroughPipelinePerSecond_Name;
            ccd.CounterHelp = PerformanceCountersStrings.CommandsWentThroughPipelinePerSecond_Help;
            ccd.CounterType = PerformanceCounterType.RateOfCountsPerSecond64;
            ccdc.Add(ccd);


            // Cached LDAP connections
            // The counter type is PERF_COUNTER_RAWCOUNT
            ccd = new CounterCreationData();
            ccd.CounterName = PerformanceCountersStrings.LdapConnectionsInThePool_Name;
            ccd.CounterHelp = PerformanceCountersStrings.LdapConnectionsInThePool_Help;
            // The pool counter is a 32-bit instantaneous value, unlike the 64-bit totals and rates
            // above.
            ccd.CounterType = PerformanceCounterType.NumberOfItems32;
            ccdc.Add(ccd);

            return ccdc;
        }


        /// <summary>
        /// The field is passed by ref so that setting it to null clears the static field itself;
        /// this makes a second Shutdown and any later IncrementCounter call do nothing.
        /// </summary>
        private static void FreeObject(ref PerformanceCounter counter)
        {
            if (counter != null)
            {
                counter.Dispose();
                counter = null;
            }
        }

        #endregion
    }
}
