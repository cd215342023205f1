// Stand-in: the protected build's hidden string table and its integrity check do not ship.
// No decoder is written; each hidden string reads as its own offset.
namespace Memory
{
	internal static class ProcessMemory
	{
		/// <summary>
		/// Gives the offset's decimal digits, so distinct hidden strings stay distinct keys.
		/// </summary>
		internal static string DecodeString(int offset)
		{
			return offset.ToString();
		}

		/// <summary>
		/// Stands for the integrity check of the protected build; no licence check.
		/// </summary>
		internal static bool VerifyBlock(int offset)
		{
			return true;
		}
	}
}
