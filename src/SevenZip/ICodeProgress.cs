/*
 * Progress callback that receives processed input and output sizes as 64-bit counts.
 */
namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}
