using BlockInfos;

namespace TaskModels
{
	/// <summary>
	/// A job that copies one block of a file, described by its FileBlockInfo.
	/// </summary>
	internal interface BlockCopyJob
	{
		BlockInfo FileBlockInfo { get; }
	}
}
