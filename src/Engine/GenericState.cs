namespace Engine
{
	/// <summary>
	/// Whether a processor runs its tasks.
	/// </summary>
	internal enum GenericState
	{
		Stop,
		Run
	}
}

namespace Engine.MultiThreading.TaskShared
{
	/// <summary>
	/// Parallel: up to ListExecLimit tasks at once through AsyncStart. SingleQueue: one task at a
	/// time, in order, through ExecutingInThreadPool.
	/// </summary>
	internal enum TaskExecutorMode
	{
		SingleQueue,
		Parallel
	}
}
