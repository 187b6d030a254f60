/*
 * Kinds of sound to play; extraction is the only kind listed.
 */
namespace Core.Audio
{
	public enum SoundType
	{
		Extract
	}
}
