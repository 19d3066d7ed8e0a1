/// <summary>
/// Building condition codes ordered by severity: undamaged, damaged, destroyed.
/// </summary>
public class BuildingStatus
{
	public const int Undamaged = 0;
	public const int Damage = 1;
	public const int Destroy = 2;
}
