/*
 * Sends purchase and free-reward requests to the host by message code and records successful
 * results in Prefs. A purchase sets the "iap_purchased_<product>" flag, which IsPurchased reads.
 * Each free grant adds one to a single counter.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Billing through the host. Purchase and GetFree create the "IapManager" object first, because
/// the host answers it with SendMessage (OnPurchaseResult / OnGetFreeResult, {"product":p,"success":b}).
/// </summary>
public class IapManager : MonoBehaviour
{
	private const int MSG_PURCHASE = 4401;
	private const int MSG_GET_FREE = 4402;
	private const string PREF_PURCHASED = "iap_purchased_";
	/// <summary>
	/// There is one counter for all products: OnGetFreeResult increments it whatever product the
	/// result names.
	/// </summary>
	private const string PREF_GET_FREE_COUNT = "coins_pack_2500_get_free_count";

	private static IapManager sInstance;

	public static IapManager Instance
	{
		get
		{
			// AddComponent runs Awake at once, which sets sInstance, so this same call returns the
			// new instance.
			if (sInstance == null)
			{
				GameObject iapGO = new GameObject("IapManager");
				iapGO.AddComponent<IapManager>();
			}
			return sInstance;
		}
	}

	private void Awake()
	{
		sInstance = this;
		DontDestroyOnLoad(this);
	}

	public static void Purchase(int product)
	{
		Instance.SendToHost(MSG_PURCHASE, product);
	}

	public static void GetFree(int product)
	{
		Instance.SendToHost(MSG_GET_FREE, product);
	}

	public static bool IsPurchased(int product)
	{
		return Prefs.Instance.GetBool(PREF_PURCHASED + product);
	}

	private void SendToHost(int what, int product)
	{
		// The product goes as the first argument; the second is always 0.
		AppUtils.SendHostMessage(what, product, 0);
	}

	public void OnPurchaseResult(string json)
	{
		JSONNode result = JSON.Parse(json);
		if (result["success"].AsBool)
		{
			// Example: {"product":7,"success":true} stores 1 under "iap_purchased_7". A failed
			// result writes nothing, so an earlier flag stays set.
			Prefs.Instance.SetInt(PREF_PURCHASED + result["product"].AsInt, 1);
			Prefs.Instance.Save();
		}
	}

	public void OnGetFreeResult(string json)
	{
		JSONNode result = JSON.Parse(json);
		if (result["success"].AsBool)
		{
			Prefs.Instance.SetInt(PREF_GET_FREE_COUNT, Prefs.Instance.GetInt(PREF_GET_FREE_COUNT) + 1);
			Prefs.Instance.Save();
		}
	}
}
