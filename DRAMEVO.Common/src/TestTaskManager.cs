/*
 * Exercises TaskDispatcher with eight named tasks, A to H, each of which sleeps one second, prints
 * itself and stores itself in resultList. ExecuteTasks builds the tasks, runs them with the
 * default ten workers, prints the elapsed milliseconds and then reads the results back by name.
 */
using System;
using System.Threading;
using System.Collections;

namespace D9.Common
{
    class TestTaskManager
    {
        public void ExecuteTasks()
        {
            Object[] tasks = PrepareTasks();

            TaskDispatcher tm = new TaskDispatcher(
                new TaskHandler(DoTask), tasks);
            int execTime = Environment.TickCount;
            tm.Execute();
            // TickCount is in milliseconds. With eight workers the sleeps overlap, so the time is
            // near one second rather than eight, though thread-pool start-up can stretch it.
            execTime = Environment.TickCount - execTime;
            Console.WriteLine("耗时：" + execTime);
            HandleResults();
        }

        private bool DoTask(Object task)
        {
            Thread.Sleep(1000);
            Console.WriteLine(task.ToString());
            // Returning true keeps the dispatcher going; the cast expects every task to be a
            // TestTask.
            resultList[((TestTask)task).Name] = task;
            return true;
        }

        /// <summary>
        /// Synchronized because DoTask writes from several pool threads at once.
        /// </summary>
        private Hashtable resultList = Hashtable.Synchronized(new Hashtable());

        private Object[] HandleResults()
        {
            ArrayList retVals = new ArrayList();
            // Looks up results in A to H order; a task that never ran leaves a null in its slot.
            retVals.Add(resultList["A"]);
            retVals.Add(resultList["B"]);
            retVals.Add(resultList["C"]);
            retVals.Add(resultList["D"]);
            retVals.Add(resultList["E"]);
            retVals.Add(resultList["F"]);
            retVals.Add(resultList["G"]);
            retVals.Add(resultList["H"]);
            return retVals.ToArray();
        }

        private Object[] PrepareTasks()
        {
            ArrayList retVals = new ArrayList();
            retVals.Add(new TestTask("A"));
            retVals.Add(new TestTask("B"));
            retVals.Add(new TestTask("C"));
            retVals.Add(new TestTask("D"));
            retVals.Add(new TestTask("E"));
            retVals.Add(new TestTask("F"));
            retVals.Add(new TestTask("G"));
            retVals.Add(new TestTask("H"));
            return retVals.ToArray();
        }

        /// <summary>
        /// 任务项类
        /// </summary>
        public class TestTask
        {
            private string name;

            public TestTask(string name)
            {
                this.name = name;
            }

            public string Name
            {
                get { return name; }
            }

            public override string ToString()
            {
                // The text DoTask prints, for example "Task: A".
                return "Task: " + name;
            }
        }
    }
}
