using System;
using System.Collections.Generic;
using System.IO;

namespace Engine.MultiThreading
{
	/// <summary>
	/// A unit of work that travels from processor to processor under a unique name.
	/// </summary>
	internal class Task
	{
		protected object data;
		public readonly string UniqueName;
		/// <summary>
		/// Name of the processor that last took the task.
		/// </summary>
		public string AcquiredByTaskProcessor;

		public Task(string name)
		{
			UniqueName = name;
		}

		public object Data
		{
			get { return data; }
		}

		public virtual TaskProgressInfo PrepareProgressInfo()
		{
			return new TaskProgressInfo();
		}
	}

	internal class TaskProgressInfo
	{
		public virtual void Init()
		{
		}
	}

	internal class DispatcherProgressInfo
	{
		public List<TaskProgressInfo> TaskProgressInfoList = new List<TaskProgressInfo>();

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	internal static class TaskUtils
	{
		public static string GenerateUniqueName()
		{
			return Guid.NewGuid().ToString();
		}
	}

	/// <summary>
	/// Appends exceptions to a log file in the temporary folder; logging never throws.
	/// </summary>
	internal static class TaskLog
	{
		private static readonly string logPath = Path.Combine(Path.GetTempPath(), "SoldaVel.log");
		private static readonly object sync = new object();

		// marks the start of a run in the log
		public static void Init()
		{
			Write("started");
		}

		public static void Exception(Exception ex)
		{
			Write(ex.ToString());
		}

		private static void Write(string text)
		{
			lock (sync)
			{
				try
				{
					File.AppendAllText(logPath, DateTime.Now + " " + text + Environment.NewLine);
				}
				catch
				{
				}
			}
		}
	}
}
