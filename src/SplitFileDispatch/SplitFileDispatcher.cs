/*
 * Splits one source file into numbered part files by creating one copy task per part. Each task
 * moves through two processors in turn: "#FileSliceProcessor", then "#FileMergerProcessor". Start
 * computes every part's position and length from Settings, queues the tasks and registers them as
 * active before base.Start runs. PassToNextProcessor hands finished slice tasks to the merger, and
 * retires merged tasks into the shared progress object until the count reaches zero.
 * DeleteOutputFiles removes the part files, retrying each one on failure.
 */
using System;
using System.IO;
using System.Threading;

using Configuration;
using SplitTasks;
using Engine.MultiThreading;

namespace SplitFileDispatch
{
	class SplitFileDispatcher : TaskDispatcher<SplitTask>
	{
		/// <summary>
		/// These two keys are the ones Start and PassToNextProcessor look up;
		/// AcquiredByTaskProcessor is matched against them.
		/// </summary>
		public SplitFileDispatcher()
			: base()
		{
			dispatcherProgressInfo = new ProgressReporting.DispatcherProgress();
			AddProcessor("#FileSliceProcessor", typeof(FileBlocks.BlockCopier));
			AddProcessor("#FileMergerProcessor", typeof(FileSplitting.FileSplitProcessor));
		}

		public override void Start()
		{
			// Clearing leftovers first lets Start run again without counting tasks from an earlier
			// run.
			ActiveTasks.Clear();
			totalTasksCount = 0;

			ProgressReporting.DispatcherProgress dispatcherProgressInfo = (ProgressReporting.DispatcherProgress)this.dispatcherProgressInfo;

			// The settings are unboxed with direct casts, so the size keys must hold Int64 values;
			// a boxed int would throw InvalidCastException.
			dispatcherProgressInfo.TotalBytes = (Int64)Settings[Settings2.SettingKeys.FileSizeKey];
			string filename = (string)Settings[Settings2.SettingKeys.SourcePathKey];

			Int64 bytesLeft = dispatcherProgressInfo.TotalBytes;
			string cutType = (string)Settings[Settings2.SettingKeys.CutTypeKey];
			Int64 partSize = (Int64)Settings[Settings2.SettingKeys.PartSizeKey];
			Int64 firstPartSize = (Int64)Settings[Settings2.SettingKeys.FirstPartSizeKey];
			Int64 numBlocks = (Int64)Settings[Settings2.SettingKeys.ExpectedCountKey];
			Int64 numBytes = 0;

			for (int i = 1; i <= numBlocks; i++){
				SplitTask task = new SplitTask(TaskUtils.GenerateUniqueName());

				TaskModels.BlockCopyJob job = (TaskModels.BlockCopyJob)task.Data;
				job.FileBlockInfo.BlockNumber = i;
				// First part uses firstPartSize when it is non-zero and every later part uses
				// partSize; Position advances by the nominal size even when the last part is
				// shorter.
				job.FileBlockInfo.SourcePath = filename;
				// The index is zero-padded to the digit count of numBlocks, e.g. numBlocks 12
				// gives "name.seg01.01" through "name.seg01.12".
				job.FileBlockInfo.PartFileName = filename + ".seg01." + i.ToString().PadLeft(numBlocks.ToString().Length, '0');
				job.FileBlockInfo.Position = numBytes;
				// Example with a 250-byte file, firstPartSize 30, partSize 100 and numBlocks 4:
				// parts run at 0/30, 30/100, 130/100 and 230/20 (position/length).
				if (0 != firstPartSize && 1 == i) {
					numBytes += firstPartSize;
					// Remaining size caps Length, e.g. bytesLeft 250 with partSize 100 gives
					// parts of 100, 100, 50.
					if (bytesLeft < firstPartSize) {
						job.FileBlockInfo.Length = bytesLeft;
					} else {
						job.FileBlockInfo.Length = firstPartSize;
					}
				} else {
					numBytes += partSize;
					if (bytesLeft < partSize) {
						job.FileBlockInfo.Length = bytesLeft;
					} else {
						job.FileBlockInfo.Length = partSize;
					}
				}
				// bytesLeft can go negative after the last part; no later iteration reads it while
				// numBlocks matches the sizes.
				if (0 != firstPartSize && 1 == i) {
					bytesLeft -= firstPartSize;
				} else {
					bytesLeft -= partSize;
				}
				// Registering the task as active and counting it lets PassToNextProcessor remove
				// it and detect when the last part finishes.
				TaskProcessors["#FileSliceProcessor"].AddTask(task);
				AddActiveTask(task);
				IncTotalTasksCount();
			}

			// The merger needs the same part count and source path that the slice tasks were built
			// from.
			TaskProcessor merger = TaskProcessors["#FileMergerProcessor"];
			merger.Settings[Settings2.SettingKeys.ExpectedCountKey] = numBlocks;
			merger.Settings[Settings2.SettingKeys.SourcePathKey] = filename;

			// Progress is reset before any task runs; LastBytes serves as a count of finished
			// parts, incremented once per merged task.
			dispatcherProgressInfo.SetBaseBytes(0);
			dispatcherProgressInfo.LastBytes = 0;
			dispatcherProgressInfo.StartTime = DateTime.Now;
			base.Start();
		}

		/// <summary>
		/// Routes a task by the key of the processor that just held it; tasks carrying any other
		/// key fall through with no action.
		/// </summary>
		protected override void PassToNextProcessor(Task task)
		{
			TaskProcessor nextTaskProcessor;
			ProgressReporting.DispatcherProgress dispatcherProgressInfo = (ProgressReporting.DispatcherProgress)this.dispatcherProgressInfo;
			dispatcherProgressInfo.CurrentState().Init();

			switch (task.AcquiredByTaskProcessor)
			{
				// split pass to merge
				case "#FileSliceProcessor":
					nextTaskProcessor = TaskProcessors["#FileMergerProcessor"];
					nextTaskProcessor.AddTask(task);
					break;

				// merge pass to nothing -> task finished
				case "#FileMergerProcessor":
					ActiveTasks.Remove(task.UniqueName);
					dispatcherProgressInfo.LastBytes++;
					// Adds the part's ReadBytes onto the value BytesDone() returns and stores the
					// sum as the new base.
					dispatcherProgressInfo.SetBaseBytes(dispatcherProgressInfo.BytesDone() + ((TaskModels.BlockCopyJob)task.Data).FileBlockInfo.ReadBytes);
					// StopTime is set only when the decrement reaches zero, that is, when the last
					// part has been merged.
					if (0 == DecTotalTasksCount())
					{
						dispatcherProgressInfo.StopTime = DateTime.Now;
					}
					break;
			}
		}

		protected override DispatcherProgressInfo GetProgressInfo()
		{
			// The base result is discarded; this override recomputes the progress itself.
			base.GetProgressInfo();
			try
			{
				ProgressReporting.DispatcherProgress dispatcherProgressInfo = (ProgressReporting.DispatcherProgress)this.dispatcherProgressInfo;
				dispatcherProgressInfo.CurrentState().Init();

				// Sums BytesDone from every task's state into the current state, which was just
				// reset by Init.
				foreach (TaskProgress.TaskProgressState taskProgressInfo in dispatcherProgressInfo.TaskProgressInfoList)
				{
					dispatcherProgressInfo.CurrentState().BytesDone += taskProgressInfo.BytesDone;
				}

				dispatcherProgressInfo.Elapsed = System.DateTime.Now.Subtract(dispatcherProgressInfo.StartTime);
			}
			catch (System.Exception ex)
			{
				// On any failure the error is logged and null is returned, so callers must handle
				// a null result.
				TaskLog.Exception(ex);
				return null;
			}
			// Callers receive a clone, a snapshot that later updates do not change.
			return (DispatcherProgressInfo)dispatcherProgressInfo.Clone();
		}

		public void DeleteOutputFiles()
		{
			string filename = (string)Settings[Settings2.SettingKeys.SourcePathKey];
			// Matches files in the source's folder whose names start with the source name plus
			// ".seg", which covers the part names Start generates.
			string[] filenames = Directory.GetFiles(new FileInfo(filename).DirectoryName, new FileInfo(filename).Name + ".seg*");
			bool performed;
			int maxTrials, trial;
			foreach (string _filename in filenames)
			{
				performed = false;
				maxTrials = 20;
				trial = 0;
				// Each file gets up to 20 attempts with a 200 ms pause after each failure; a file
				// that still fails is left in place and the loop moves on without throwing.
				while (false == performed && trial < maxTrials)
				{
					try
					{
						File.Delete(_filename);
						performed = true;
					}
					catch (Exception ex)
					{
						TaskLog.Exception(ex);
						System.Threading.Thread.Sleep(200);
					}
					trial++;
				}
			}
		}
	}
}
