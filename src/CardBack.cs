using UnityEngine;

/// <summary>
/// Gives the card its back sprite from the current card-back pack.
/// </summary>
public class CardBack : MonoBehaviour
{

    public void ApplyConfig()
    {

        string id = GameTheme.instance.GetConfig(ThemeConfigType.CardBack);
        AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(id));
        GetComponent<CardController>().backSprite = bundle.LoadAsset<Sprite>(ThemePathUtils.GetAssetParentPath(id) + "/CardBack/back");
    }
}
