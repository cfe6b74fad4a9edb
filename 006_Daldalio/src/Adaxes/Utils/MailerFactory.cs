/*
 * Hands out Mailer instances that all share one SmtpClientsPool owned by the factory. Create
 * without arguments makes the Mailer load the stored settings, while Create with settings uses the
 * given object as is. Each factory registers a cleanup task with TaskManager that calls the pool's
 * Cleanup every 60 minutes on the thread pool.
 */
using System;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Utils.Tracing;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Creates instances of IMailer.
    /// </summary>
    internal class MailerFactory : IMailerFactory
    {
        /// <summary>
        /// Process-wide instance returned by Instance; constructing it registers its cleanup task.
        /// </summary>
        private static readonly MailerFactory instance =
            new MailerFactory();

        private readonly SmtpClientsPool pool = new SmtpClientsPool();

        public MailerFactory()
        {
            var cleanupTask = new SmtpClientsPoolCleanupTask(this);
            TaskManager.Instance.RegisterPeriodicalTask(cleanupTask, TimeSpan.FromMinutes(60));
        }

        public IMailer Create()
        {
            return new Mailer(SmtpTracerFactory.GetInstance(), pool);
        }

        public IMailer Create(MailSettings mailSettings)
        {
            return new Mailer(mailSettings, SmtpTracerFactory.GetInstance(), pool);
        }

        private void PoolCleanup()
        {
            pool.Cleanup();
        }

        public static MailerFactory Instance
        {
            get
            {
                return instance;
            }
        }

        private class SmtpClientsPoolCleanupTask : Task
        {
            private readonly MailerFactory mailerFactory;

            public SmtpClientsPoolCleanupTask(MailerFactory mailerFactory)
            {
                this.mailerFactory = mailerFactory;
            }

            public override TaskExecutionMode ExecutionMode
            {
                get
                {
                    return TaskExecutionMode.ThreadPool;
                }
            }

            public override void Execute()
            {
                try
                {
                    mailerFactory.PoolCleanup();
                }
                catch (Exception e)
                {
                    // Cleanup errors are logged and swallowed, so Execute does not throw for them.
                    Logger.Log(2617, new LogMessageOptions
                    {
                        Exception = e
                    }, (object)null);
                }
            }
        }
    }
}
