namespace Lean
{
	/// <summary>
	/// None is 0 and is the default value.
	/// </summary>
	public enum SwipeDirection
	{
		None,
		Left,
		Right,
		Down,
		Up
	}
}
