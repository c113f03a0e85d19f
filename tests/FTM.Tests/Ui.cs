using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace FTM.Tests
{
    /// <summary>
    /// The one thread on which every test makes and drives its windows: under Mono, Windows Forms posts
    /// its synchronization-context work to the first thread that used it, as a program has one UI thread.
    /// </summary>
    public static class Ui
    {
        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private static readonly Thread _thread;

        static Ui()
        {
            // Marked as a background thread so that it does not keep the test process alive.
            _thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            // The apartment state can only be set before Start, and Windows Forms needs a
            // single-threaded apartment.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        /// <summary>Runs the test code on the UI thread and rethrows its failure.</summary>
        public static void Run(Action test)
        {
            // A nested call from the UI thread runs inline, since queuing it would leave the
            // thread waiting on itself.
            if (Thread.CurrentThread == _thread)
            {
                test();
                return;
            }
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception ex)
                    {
                        // Captured so the failure can be rethrown on the caller's thread with its
                        // original stack trace.
                        failure = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                // The event is only disposed after Wait returns, and Set comes last, in finally,
                // so the work item never uses a disposed event.
                done.Wait();
            }
            failure?.Throw();
        }
    }
}
