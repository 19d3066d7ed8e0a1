public class LoginType
{
	/// <summary>
	/// -1 means no login type is set; real types start at 0.
	/// </summary>
	public const int None = -1;
	public const int Guest = 0;
	public const int Facebook = 1;
    public const int Line = 2;
    public const int QQ = 3;
    public const int WX = 4;
}
