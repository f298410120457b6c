/*
 * Coin purchase dialog. Show picks the prefab by whether product 2 was bought, displays it and
 * sets canGetFree from a stored counter. Each pack button starts a purchase by product id and
 * uploads a CLICK_PAY stat.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 支付界面的控制
/// </summary>
public class DialogCoinsController : DialogController {

	[SerializeField]
	private Text txtPackOne;

	private bool mCanGetFree;
	/// <summary>
	/// 可以领取免费的金币
	/// </summary>
	public bool canGetFree
	{
		get
		{
			return mCanGetFree;
		}
		set
		{
			mCanGetFree = value;
			// Only true changes the label; false leaves the prefab's text as it is.
			if (value)
			{
				txtPackOne.text = "Get Free";
			}
		}
	}

	/// <summary>
	/// 购买两万五千的金币
	/// </summary>
	public void OnClickBigPack()
	{
		IapManager.Purchase(2);
		AppUtils.Upload101(StatCode.CLICK_PAY, string.Empty, "2", 6, false);	
	}

	/// <summary>
	/// 购买两千五的金币
	/// </summary>
	public void OnClickPackOne()
	{
		// While free claims remain, the first pack is claimed through GetFree instead of being
		// bought.
		if (mCanGetFree)
		{
			IapManager.GetFree(3);
			
			AppUtils.Upload101WithEntrance(StatCode.POINT_SHOW, string.Empty, "1");
		}
		else
		{
			IapManager.Purchase(3);
			AppUtils.Upload101(StatCode.CLICK_PAY, string.Empty, "2", 2, false);
		}
	}

	/// <summary>
	/// 购买一万金币
	/// </summary>
	public void OnClickPackTwo()
	{
		IapManager.Purchase(4);
		AppUtils.Upload101(StatCode.CLICK_PAY, string.Empty, "2", 3, false);
	}

	/// <summary>
	/// 购买两万金币
	/// </summary>
	public void OnClickPackThree()
	{
		IapManager.Purchase(5);
		AppUtils.Upload101(StatCode.CLICK_PAY, string.Empty, "2", 4, false);
	}

	/// <summary>
	/// 支付3.99 获得 9千9
	/// </summary>
	public void OnClickPackFour()
	{
		IapManager.Purchase(1);
		AppUtils.Upload101(StatCode.CLICK_PAY, string.Empty, "2", 5, false);
	}

	/// <summary>
	/// 显示支付界面
	/// </summary>
	public static void Show()
	{
		string prefabName = IapManager.IsPurchased(2) 
			? "DialogCoins"
			: "DialogBigPack";
		GameObject go = DialogManager.Instance.LoadDialog(prefabName);
		// The as-cast yields null unless the loaded prefab carries this component, so both prefabs
		// need it.
		DialogCoinsController dialogCoins = DialogManager.Instance.ShowDialog(go) as DialogCoinsController;
		int getFreeCount = Prefs.Instance.GetInt("coins_pack_2500_get_free_count");
		// Example: a counter of 0 or 1 enables the free claim; 2 or more disables it.
		dialogCoins.canGetFree = getFreeCount < 2;
	}
}
