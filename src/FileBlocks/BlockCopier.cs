/*
 * Copies a byte range of a source file into its own part file asynchronously, one block at a time.
 * AsyncStart opens both streams, keeps them and the buffer in the job's FileBlockInfo, seeks the
 * source to Position and starts the first read. OnBlockRead writes each chunk and works out what
 * remains. It chains the next read until nothing is left or the processor leaves the Run state,
 * then closes the streams and calls AsyncEnd. FileBlockInfo is the only state carried between
 * callbacks.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Threading;
using SplitTasks;
using Engine.MultiThreading;
using Engine;
using Engine.MultiThreading.TaskShared;
using TaskModels;
using BlockInfos;
namespace FileBlocks
{
	internal class BlockCopier : Engine.MultiThreading.TaskProcessor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BlockCopier(string name, AutoResetEvent resetEvent) : base(name, resetEvent)
		{	this.ListExecLimit = 1;this.Mode = Engine.MultiThreading.TaskShared.TaskExecutorMode.Parallel;}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AsyncStart(object state)
		{
			if (Memory.ProcessMemory.VerifyBlock(136))
			{
				// The task's Data must be a BlockCopyJob, since its FileBlockInfo holds every
				// stream, buffer and counter.
				SplitTask task = (SplitTask)state;

				try
				{
					BlockCopyJob job = task.Data as BlockCopyJob;


					FileStream infile = new FileStream(job.FileBlockInfo.SourcePath,
						FileMode.Open, FileAccess.Read);

					job.FileBlockInfo.Buffer = new byte[BlockInfo.BlockSize];
					job.FileBlockInfo.SourceStream = infile;
					// TotalLength holds the absolute source offset reached so far, starting at
					// Position, so OnBlockRead can tell how much of the range is used up.
					job.FileBlockInfo.TotalLength = job.FileBlockInfo.Position;

					// The first request is capped at Length. A Length of 300 with a larger
					// BlockSize asks for 300 bytes, and a Length of 0 asks for none, so the
					// callback ends the job.
					int bytes = BlockInfo.BlockSize;
					if (job.FileBlockInfo.Length < BlockInfo.BlockSize)
						bytes = (int)job.FileBlockInfo.Length;

					job.FileBlockInfo.BufferSize = bytes;

					// FileMode.Create truncates any existing part file, so each run writes it from
					// scratch.
					FileStream outfile = new FileStream(job.FileBlockInfo.PartFileName,
						FileMode.Create, FileAccess.Write);

					outfile.Seek(0, SeekOrigin.Begin);
					job.FileBlockInfo.TargetStream = outfile;
					job.FileBlockInfo.ReadBytes = 0;
					infile.Seek(job.FileBlockInfo.Position, SeekOrigin.Begin);
					infile.BeginRead(job.FileBlockInfo.Buffer, 0, bytes, OnBlockRead, task);
				}
				catch (Exception ex)
				{
					TaskLog.Exception(ex);
					// Streams opened before the failure are closed, so no file stays locked.
					(task.Data as BlockCopyJob).FileBlockInfo.SourceStream?.Close();
					(task.Data as BlockCopyJob).FileBlockInfo.TargetStream?.Close();
					// Even after a failure, AsyncEnd runs so the task still completes.
					AsyncEnd(task);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnBlockRead(IAsyncResult result)
		{
			if (Memory.ProcessMemory.VerifyBlock(140))
			{
				SplitTask task = (SplitTask)result.AsyncState;
				try
				{
					BlockCopyJob job = task.Data as BlockCopyJob;

					FileStream infile = job.FileBlockInfo.SourceStream;

					job.FileBlockInfo.BufferSize =
						job.FileBlockInfo.SourceStream.EndRead(result);
					// The stream's position after EndRead is the source offset used below to find
					// what remains.
					job.FileBlockInfo.TotalLength = infile.Position;

					FileStream outfile = job.FileBlockInfo.TargetStream;
					outfile.Write(
						job.FileBlockInfo.Buffer,
						0,
						job.FileBlockInfo.BufferSize);

					// ReadBytes follows the part file's position, which is the count of bytes
					// written so far.
					job.FileBlockInfo.ReadBytes = outfile.Position;

					int bytes = BlockInfo.BlockSize;
					// Remaining bytes are Length minus what was consumed since Position. With
					// Position 1000, Length 2500 and BlockSize 1000, after the first read the
					// stream sits at 2000, so 1500 remain and 1000 are requested. A read of zero
					// bytes means the source ended early, so nothing remains.
					long numBytesToRead = job.FileBlockInfo.BufferSize == 0 ? 0 : job.FileBlockInfo.Length -
						(job.FileBlockInfo.TotalLength - job.FileBlockInfo.Position);
					if (numBytesToRead < BlockInfo.BlockSize)
						bytes = (int)numBytesToRead;

					job.FileBlockInfo.BufferSize = bytes;
					// A state other than Run stops the chain early and leaves a partial part file.
					if (bytes > 0 && base.State == GenericState.Run)
					{
						infile.BeginRead(
							job.FileBlockInfo.Buffer,
							0,
							bytes,
							OnBlockRead, task
						);
					}
					else
					{
						// The buffer and both streams are released before AsyncEnd, so no file
						// stays open after the task finishes.
						job.FileBlockInfo.Buffer = null;
						job.FileBlockInfo.BufferSize = 0;
						job.FileBlockInfo.SourceStream.Close();
						job.FileBlockInfo.TargetStream.Close();

						job.FileBlockInfo.SourceStream = null;
						job.FileBlockInfo.TargetStream = null;
						AsyncEnd(task);
					}

				}
				catch (Exception ex)
				{
					TaskLog.Exception(ex);
					(task.Data as BlockCopyJob).FileBlockInfo.SourceStream?.Close();
					(task.Data as BlockCopyJob).FileBlockInfo.TargetStream?.Close();
					AsyncEnd(task);
				}
			}
		}

	}
}
