/*
 * Runs a fixed list of tasks through a TaskHandler on a bounded number of thread-pool workers and
 * blocks the caller until they finish. Execute starts up to workerCount TaskWorkers, each taking
 * one task. When a worker's task ends, ReportTaskDone counts it and, under a lock on the
 * dispatcher, hands that same worker the next queued task. A worker that finds the queue empty
 * sets its AutoResetEvent, and Execute returns once every worker's event is set. A handler that
 * returns false clears the queue, so the workers wind down after their current tasks.
 */
using System;
using System.Collections;
using System.Threading;

namespace D9.Common
{
    /// <summary>
    /// 任务执行句柄
    /// </summary>
    public delegate bool TaskHandler(object task);


    public class TaskDispatcher
    {
        private int workerCount;
        private TaskHandler handler;
        /// <summary>
        /// Incremented under lock(this) by workers, or directly on the single-task path;
        /// AllTaskIsDone compares it with taskCount.
        /// </summary>
        private int doneCount;
        private int taskCount;

        private Queue waitTasks = new Queue();
        private AutoResetEvent[] waitEvents;

        public TaskDispatcher(TaskHandler handler, int workerCount, params Object[] tasks)
        {
            this.handler = handler;
            this.workerCount = workerCount;
            taskCount = tasks.Length;
            foreach (object task in tasks)
            {
                waitTasks.Enqueue(task);
            }
        }

        /// <summary>
        /// Uses a default of 10 workers.
        /// </summary>
        public TaskDispatcher(TaskHandler handler, params Object[] tasks)
            : this(handler, 10, tasks)
        {
        }

        /// <summary>
        /// 获取是否所有任务已经完成。
        /// </summary>
        public bool AllTaskIsDone
        {
            // Stays false after a handler returned false and the remaining tasks were dropped,
            // because doneCount then remains below taskCount.
            get { return doneCount == taskCount; }
        }

        public void Execute()
        {
            if (waitTasks.Count == 0)
            {
                return;
            }
            // A single task runs synchronously on the calling thread, with no worker or event, and
            // its return value is not used.
            if (waitTasks.Count == 1)
            {
                handler.Invoke(waitTasks.Dequeue());
                doneCount++;
                return;
            }

            // With 8 tasks and the default 10 workers, 8 workers start with one task each. With
            // workerCount 3, the 3 workers keep pulling tasks until the queue is empty.
            int execCount = Math.Min(workerCount, waitTasks.Count);
            this.waitEvents = new AutoResetEvent[execCount];
            for (int i = 0; i < execCount; i++)
            {
                waitEvents[i] = new AutoResetEvent(false);
                TaskWorker worker = new TaskWorker(handler, this, waitEvents[i]);
                // Holding the lock while dispatching keeps an early-finishing worker from
                // dequeuing in ReportTaskDone at the same time.
                lock (this)
                {
                    DispatchTask(worker);
                }
            }

            // WaitHandle.WaitAll takes at most 64 handles and is not allowed on an STA thread, so
            // workerCount and the calling thread must suit it.
            WaitHandle.WaitAll(waitEvents);
        }

        private void DispatchTask(TaskWorker worker)
        {
            if (waitTasks.Count == 0)
            {
                worker.StopDo();
                return;
            }
            object task = waitTasks.Dequeue();
            worker.Do(task);
        }

        /// <summary>
        /// Runs on the worker's pool thread after each task. When continued is false, clearing the
        /// queue makes the following DispatchTask stop this worker, and every other worker stops on
        /// its next report.
        /// </summary>
        private void ReportTaskDone(TaskWorker worker, bool continued)
        {
            lock (this)
            {
                doneCount++;
                if (!continued)
                {
                    waitTasks.Clear();
                }
                DispatchTask(worker);
            }
        }

        /// <summary>
        /// One per concurrent slot; it is reused for successive tasks until StopDo marks it stopped
        /// and signals its event.
        /// </summary>
        private class TaskWorker
        {
            private bool stopped;
            private TaskHandler handler;
            private TaskDispatcher dispatcher;
            private AutoResetEvent waitEvent;//通过这个对象实现同步


            public TaskWorker(TaskHandler handler,
                TaskDispatcher dispatcher, AutoResetEvent waitEvent)
            {
                this.handler = handler;
                this.dispatcher = dispatcher;
                this.waitEvent = waitEvent;
            }

            public void Do(Object task)
            {
                if (this.stopped)
                {
                    throw new Exception("该TaskWorker已经停止！");
                }
                // Queues ThreadDo on the thread pool and returns at once; a worker that has
                // already stopped throws instead.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadDo), task);
            }

            public void ThreadDo(Object task)
            {
                bool continued = handler.Invoke(task);
                dispatcher.ReportTaskDone(this, continued);
            }

            public void StopDo()
            {
                this.stopped = true;
                this.waitEvent.Set();
            }
        }

    }
}

namespace DRAMEVO.Commmon
{
    public delegate void ExecuteHandler(TaskAgent agent);
}
