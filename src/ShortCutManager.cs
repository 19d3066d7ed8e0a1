/// <summary>
/// Short cuts to the quick payment panel when the player runs short of money or energy.
/// </summary>
public static class ShortCutManager
{
	// The money the quick payment has to cover; set to the price before Show(ShopType.Money).
	public static long quickPayMoeny;

	public static void Show(ShopType type)
	{
		UIQuickPayment.Show(type, null, type == ShopType.Money ? quickPayMoeny : 0);
	}

	// After a spin's prize has played: out of energy outside the guide offers energy.
	public static void CheckEnergy()
	{
		if (Global.wheelData.energy == 0 && Global.userData.guide == 0)
		{
			Show(ShopType.Energy);
		}
	}
}
