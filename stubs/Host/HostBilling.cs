// Stand-in for the Android host app's billing (in-app purchases); not the real host app or store.
// Purchases always come back unpaid; only a test's own MarkPurchased call reports one as bought.
using SimpleJSON;

public static partial class HostStandIn
{
    /// <summary>Tests only: reports product as bought to the game's IapManager.</summary>
    public static void MarkPurchased(int product)
    {
        SendToGame("IapManager", "OnPurchaseResult", Result(product, true));
    }

    /// <summary>4401: the purchase flow ends unpaid.</summary>
    private static void Purchase(int product)
    {
        Print("[host] purchase " + product + ": unpaid");
        SendToGame("IapManager", "OnPurchaseResult", Result(product, false));
    }

    /// <summary>4402: claiming the free pack succeeds.</summary>
    private static void GetFree(int product)
    {
        Print("[host] free pack " + product + " claimed");
        SendToGame("IapManager", "OnGetFreeResult", Result(product, true));
    }

    private static string Result(int product, bool success)
    {
        var result = new JSONClass();
        result["product"] = product;
        result["success"] = success;
        return result.ToString();
    }
}
