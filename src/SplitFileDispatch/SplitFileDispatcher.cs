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
		public SplitFileDispatcher()
			: base()
		{
			dispatcherProgressInfo = new ProgressReporting.DispatcherProgress();
			AddProcessor("#FileSliceProcessor", typeof(FileBlocks.BlockCopier));
			AddProcessor("#FileMergerProcessor", typeof(FileSplitting.FileSplitProcessor));
		}

		public override void Start()
		{
			ActiveTasks.Clear();
			totalTasksCount = 0;

			ProgressReporting.DispatcherProgress dispatcherProgressInfo = (ProgressReporting.DispatcherProgress)this.dispatcherProgressInfo;

			dispatcherProgressInfo.TotalBytes = (Int64)Settings[Settings2.SettingKeys.PartSizeKey];
			string filename = (string)Settings[Settings2.SettingKeys.SourcePathKey];

			Int64 fSize = dispatcherProgressInfo.TotalBytes;
			string cutType = (string)Settings[Settings2.SettingKeys.ThreadKey];
			Int64 cutValue = (Int64)Settings[Settings2.SettingKeys.OutputPathKey];
			Int64 secondCutValue = (Int64)Settings[Settings2.SettingKeys.FileNameKey];
			Int64 numBlocks = (Int64)Settings[Settings2.SettingKeys.ExpectedCountKey];
			Int64 numBytes = 0;

			for (int i = 1; i <= numBlocks; i++){
				SplitTask _task = new SplitTask(TaskUtils.GenerateUniqueName());

				TaskModels.BlockCopyJob task = (TaskModels.BlockCopyJob)_task.Data;
				task.FileBlockInfo.BlockNumber = i;
				// First part uses secondCutValue when it is non-zero and every later part uses
				// cutValue; offset advances by the nominal size even when the last part is
				// shorter.
				task.FileBlockInfo.SourcePath = filename;
				// Suffix is zero-padded to the digit count of numBlocks, so 12 parts give
				// ".seg01.01" to ".seg01.12" and names sort in part order.
				task.FileBlockInfo.PartFileName = filename + ".seg01." + i.ToString().PadLeft(numBlocks.ToString().Length, '0');
				task.FileBlockInfo.Position = numBytes;
				if (0 != secondCutValue && 1 == i) {
					numBytes += secondCutValue;
					// Remaining size caps bytesToCopy, e.g. fSize 250 with cutValue 100 gives
					// parts of 100, 100, 50.
					if (fSize < secondCutValue) {
						task.FileBlockInfo.Length = fSize;
					} else {
						task.FileBlockInfo.Length = secondCutValue;
					}
				} else {
					numBytes += cutValue;
					if (fSize < cutValue) {
						task.FileBlockInfo.Length = fSize;
					} else {
						task.FileBlockInfo.Length = cutValue;
					}
				}
				// fSize can go negative after the last part; no later iteration reads it while
				// numBlocks matches the sizes.
				if (0 != secondCutValue && 1 == i) {
					fSize -= secondCutValue;
				} else {
					fSize -= cutValue;
				}
				TaskProcessors["#FileSliceProcessor"].AddTask(_task);
				AddActiveTask(_task);
				IncTotalTasksCount();
			}

			// The merger learns the part count and source path here, before base.Start lets any
			// task reach it.
			TaskProcessor fmp = TaskProcessors["#FileMergerProcessor"];
			fmp.Settings[Settings2.SettingKeys.ExpectedCountKey] = numBlocks;
			fmp.Settings[Settings2.SettingKeys.SourcePathKey] = filename;

			// Progress counters reset on every Start so a rerun does not add to the previous
			// totals.
			dispatcherProgressInfo.SetBaseBytes(0);
			dispatcherProgressInfo.LastBytes = 0;
			dispatcherProgressInfo.StartTime = DateTime.Now;
			base.Start();
		}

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
					// Finished bytes move into the base so live per-task progress counts only
					// unfinished work.
					dispatcherProgressInfo.SetBaseBytes(dispatcherProgressInfo.BytesDone() + ((TaskModels.BlockCopyJob)task.Data).FileBlockInfo.ReadBytes);
					if (0 == DecTotalTasksCount())
					{
						dispatcherProgressInfo.StopTime = DateTime.Now;
					}
					break;
			}
		}

		protected override DispatcherProgressInfo GetProgressInfo()
		{
			// Any failure while summing is logged and yields null, so callers must allow a null
			// result.
			base.GetProgressInfo();
			try
			{
				ProgressReporting.DispatcherProgress dispatcherProgressInfo = (ProgressReporting.DispatcherProgress)this.dispatcherProgressInfo;
				dispatcherProgressInfo.CurrentState().Init();

				foreach (TaskProgress.TaskProgressState taskProgressInfo in dispatcherProgressInfo.TaskProgressInfoList)
				{
					dispatcherProgressInfo.CurrentState().BytesDone += taskProgressInfo.BytesDone;
				}

				dispatcherProgressInfo.Elapsed = System.DateTime.Now.Subtract(dispatcherProgressInfo.StartTime);
			}
			catch (System.Exception ex)
			{
				TaskLog.Exception(ex);
				return null;
			}
			// A clone is returned so the caller's snapshot does not change while workers keep
			// updating.
			return (DispatcherProgressInfo)dispatcherProgressInfo.Clone();
		}

		public void DeleteOutputFiles()
		{
			string filename = (string)Settings[Settings2.SettingKeys.SourcePathKey];
			// Pattern "<name>.seg*" matches every part file next to the source, whichever run
			// created it.
			string[] filenames = Directory.GetFiles(new FileInfo(filename).DirectoryName, new FileInfo(filename).Name + ".seg*");
			bool performed;
			int maxTrials, trial;
			foreach (string _filename in filenames)
			{
				performed = false;
				maxTrials = 20;
				trial = 0;
				// Each file gets up to 20 tries 200 ms apart, about 4 seconds, in case a worker
				// still holds it; a file still locked after that is left in place.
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
