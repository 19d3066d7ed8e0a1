/// <summary>
/// Integer codes for the kinds of attack target, numbered 0 to 4.
/// </summary>
public class AttackTargetType
{
	public const int Random = 0;
	public const int Revenge = 1;
	public const int Friend = 2;
	public const int Wanted = 3;
	public const int BadGuys = 4;
}
