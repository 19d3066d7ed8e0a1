/*
 * Interface for store access: product lists, quick-pay lookups and purchases by index or product
 * id.
 */
using System.Collections;

public interface ShopNativeInterface {
	void Init ();
	ArrayList GetShowMoneyList ();
	ArrayList GetShowEnergyList ();
	Hashtable QuickPayGetItem ();
	bool isListLoadFinished ();
	void Buy (int index, ShopType buyType);
	void BuyByPid (string pid);
	Hashtable GetByPid (int buyNum);
	Hashtable GetEnergyProductInfoForQuickPay ();
	Hashtable GetMoneyProductInfoByNum (long money);
	ShopListItem GetInfoByPid (string pid);
}
