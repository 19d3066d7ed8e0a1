/// <summary>
/// Guide step numbers that GuideServer compares its current step against; its step data is indexed
/// by value minus one.
/// </summary>
public class GuideStep {
    public const int Welcome = 1;
    public const int Build = 2;
    public const int Energy = 3;
    public const int Attack = 4;
    public const int Shield = 6;
    public const int BeAttacked = 9;
    public const int Revenge = 11;
    public const int Steal = 13;
    public const int FreeEnergy = 15;
}
