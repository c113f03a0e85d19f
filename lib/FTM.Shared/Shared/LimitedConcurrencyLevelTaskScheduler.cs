/*
 * Queued tasks wait in one FIFO list guarded by a lock on that list. Queuing starts a new worker
 * only while fewer than the limit are running. Each worker takes tasks from the front until the
 * list is empty, then lowers the worker count under the same lock and exits. Because of that lock,
 * every queued task is either picked up by a running worker or starts a new one. Tasks run inline
 * only on this scheduler's own workers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared
{
    /// <summary>A task scheduler that runs at most a given number of its tasks at once, in the order queued.</summary>
    public sealed class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly int _maxDegreeOfParallelism;
        private readonly bool _useDedicatedThreads;
        /// <summary>
        /// This counts workers started and not yet finished. It changes only under the lock on
        /// _tasks.
        /// </summary>
        private int _runningWorkers;

        /// <summary>
        /// This flag is per thread and is set only while Work runs. Inline execution is limited to
        /// these threads, so no more than the limit run at once.
        /// </summary>
        [ThreadStatic]
        private static bool _currentThreadIsWorker;

        /// <summary>
        /// Creates the scheduler. <paramref name="useDedicatedThreads"/>: run the tasks on background threads
        /// of their own rather than on the thread pool (for tasks that wait a lot).
        /// </summary>
        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism, bool useDedicatedThreads)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
            _useDedicatedThreads = useDedicatedThreads;
        }

        /// <summary>The most tasks run at once.</summary>
        public override int MaximumConcurrencyLevel => _maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // At the limit the task just waits in the list. A running worker will see it
                // before it can find the list empty and exit.
                if (_runningWorkers >= _maxDegreeOfParallelism) return;
                _runningWorkers++;
            }
            // The worker is started outside the lock, so creating a thread doesn't hold up other
            // callers.
            StartWorker();
        }

        private void StartWorker()
        {
            if (_useDedicatedThreads)
            {
                new Thread(Work) { IsBackground = true, Name = nameof(LimitedConcurrencyLevelTaskScheduler) }.Start();
            }
            else
            {
                // ExecutionContext is not captured here. TryExecuteTask runs each task under the
                // context the task was created with.
                ThreadPool.UnsafeQueueUserWorkItem(_ => Work(), null);
            }
        }

        private void Work()
        {
            _currentThreadIsWorker = true;
            try
            {
                while (true)
                {
                    Task item;
                    lock (_tasks)
                    {
                        if (_tasks.Count == 0)
                        {
                            _runningWorkers--;
                            return;
                        }
                        // Tasks are taken from the front, so they start in the order they were
                        // queued.
                        item = _tasks.First.Value;
                        _tasks.RemoveFirst();
                    }
                    TryExecuteTask(item);
                }
            }
            finally
            {
                // The flag is reset so a reused pool thread doesn't inline tasks after this worker
                // stops.
                _currentThreadIsWorker = false;
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!_currentThreadIsWorker) return false;
            // A task that was already queued must be taken out of the list first, so a worker does
            // not run it a second time. If a worker already took it, false is returned.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected override bool TryDequeue(Task task)
        {
            lock (_tasks)
            {
                return _tasks.Remove(task);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (_tasks)
            {
                // A copy is returned, so the caller can enumerate it without holding the lock.
                return new List<Task>(_tasks);
            }
        }
    }
}
