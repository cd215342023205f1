using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Engine.MultiThreading
{
	/// <summary>
	/// Runs the tasks added to it on the thread pool while in Run, and hands every ended task back
	/// to its dispatcher, whose event it sets.
	/// </summary>
	internal class TaskProcessor
	{
		public readonly string Name;
		public int ListExecLimit = 1;
		public TaskShared.TaskExecutorMode Mode = TaskShared.TaskExecutorMode.SingleQueue;
		public Hashtable Settings = new Hashtable();
		public volatile GenericState State = GenericState.Stop;

		private readonly AutoResetEvent taskEnded;
		private readonly Queue<Task> waiting = new Queue<Task>();
		private readonly Queue<Task> ended = new Queue<Task>();
		private int running;

		public TaskProcessor(string name, AutoResetEvent taskEnded)
		{
			Name = name;
			this.taskEnded = taskEnded;
		}

		public void AddTask(Task task)
		{
			lock (waiting)
			{
				task.AcquiredByTaskProcessor = Name;
				waiting.Enqueue(task);
			}
			RunWaiting();
		}

		public virtual void Start()
		{
			State = GenericState.Run;
			RunWaiting();
		}

		/// <summary>
		/// Drops the tasks not yet started and returns once the running ones have ended, which a
		/// copy does at its next block.
		/// </summary>
		internal void Stop()
		{
			State = GenericState.Stop;
			lock (waiting)
			{
				waiting.Clear();
				while (running > 0)
				{
					Monitor.Wait(waiting);
				}
				ended.Clear();
			}
		}

		internal Task TakeEnded()
		{
			lock (waiting)
			{
				return ended.Count > 0 ? ended.Dequeue() : null;
			}
		}

		// Parallel mode: an override starts the work and ends it later with AsyncEnd
		protected virtual void AsyncStart(object task)
		{
			AsyncEnd((Task)task);
		}

		// SingleQueue mode: an override does the work and then calls this base to end the task
		protected virtual void ExecutingInThreadPool(object task)
		{
			AsyncEnd((Task)task);
		}

		protected void AsyncEnd(Task task)
		{
			lock (waiting)
			{
				running--;
				ended.Enqueue(task);
				Monitor.PulseAll(waiting);
			}
			taskEnded.Set();
			RunWaiting();
		}

		private void RunWaiting()
		{
			lock (waiting)
			{
				int limit = (Mode == TaskShared.TaskExecutorMode.Parallel) ? ListExecLimit : 1;
				while (State == GenericState.Run && waiting.Count > 0 && running < limit)
				{
					running++;
					if (Mode == TaskShared.TaskExecutorMode.Parallel)
						ThreadPool.QueueUserWorkItem(AsyncStart, waiting.Dequeue());
					else
						ThreadPool.QueueUserWorkItem(ExecutingInThreadPool, waiting.Dequeue());
				}
			}
		}
	}
}
