using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Engine.MultiThreading
{
	/// <summary>
	/// Owns the processors of a job and passes every task that one of them ends to
	/// PassToNextProcessor. A run is over when no task is left, and the processors then leave Run.
	/// </summary>
	internal class TaskDispatcher<T> where T : Task
	{
		public Hashtable Settings = new Hashtable();
		public Dictionary<string, TaskProcessor> TaskProcessors = new Dictionary<string, TaskProcessor>();
		public Dictionary<string, T> ActiveTasks = new Dictionary<string, T>();
		protected int totalTasksCount;
		protected DispatcherProgressInfo dispatcherProgressInfo = new DispatcherProgressInfo();

		private readonly AutoResetEvent taskEnded = new AutoResetEvent(false);
		private readonly object sync = new object();
		private RegisteredWaitHandle loop;

		public void AddProcessor(string name, Type type)
		{
			TaskProcessors[name] = (TaskProcessor)Activator.CreateInstance(type, name, taskEnded);
		}

		public void AddActiveTask(T task)
		{
			ActiveTasks[task.UniqueName] = task;
		}

		public int IncTotalTasksCount()
		{
			return Interlocked.Increment(ref totalTasksCount);
		}

		public int DecTotalTasksCount()
		{
			return Interlocked.Decrement(ref totalTasksCount);
		}

		public virtual void Start()
		{
			foreach (TaskProcessor processor in TaskProcessors.Values)
			{
				processor.Start();
			}
			if (loop == null)
			{
				loop = ThreadPool.RegisterWaitForSingleObject(taskEnded, PassEndedTasks, null, Timeout.Infinite, false);
			}
		}

		/// <summary>
		/// Takes the processors out of Run and returns once the tasks in flight have ended.
		/// </summary>
		public void Stop()
		{
			lock (sync)
			{
				foreach (TaskProcessor processor in TaskProcessors.Values)
				{
					processor.Stop();
				}
			}
		}

		public DispatcherProgressInfo ProgressInfo
		{
			get
			{
				lock (sync)
				{
					return GetProgressInfo();
				}
			}
		}

		protected virtual void PassToNextProcessor(Task task)
		{
		}

		protected virtual DispatcherProgressInfo GetProgressInfo()
		{
			dispatcherProgressInfo.TaskProgressInfoList.Clear();
			foreach (T task in ActiveTasks.Values)
			{
				dispatcherProgressInfo.TaskProgressInfoList.Add(task.PrepareProgressInfo());
			}
			return dispatcherProgressInfo;
		}

		private void PassEndedTasks(object state, bool timedOut)
		{
			lock (sync)
			{
				foreach (TaskProcessor processor in TaskProcessors.Values)
				{
					for (Task task = processor.TakeEnded(); task != null; task = processor.TakeEnded())
					{
						PassToNextProcessor(task);
					}
				}
				if (totalTasksCount == 0)
				{
					foreach (TaskProcessor processor in TaskProcessors.Values)
					{
						processor.State = GenericState.Stop;
					}
				}
			}
		}
	}
}
