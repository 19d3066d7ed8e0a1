/// <summary>
/// Integer identifiers for the two levels: Login is 0 and Main is 1.
/// </summary>
public class Levels
{
	public const int Login = 0;
	public const int Main = 1;
}
