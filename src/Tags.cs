/// <summary>
/// Holds the tag string Player as a constant for tag checks.
/// </summary>
public static class Tags
{
	public const string Player = "Player";
}
