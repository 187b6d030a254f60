/*
 * An enum with two values, Default and Aggressive.
 */
namespace SimpleUI
{
	public enum EnemyType
	{
		Default,
		Aggressive
	}
}
