using UnityEngine;

/// <summary>
/// Gives the card its front sprite from the current card-face pack.
/// </summary>
public class CardFace : MonoBehaviour
{

    public void ApplyConfig()
    {

        string id = GameTheme.instance.GetConfig(ThemeConfigType.CardFace);
        AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(id));
        CardController card = GetComponent<CardController>();
        card.frontSprite = bundle.LoadAsset<Sprite>(ThemePathUtils.GetAssetParentPath(id) + "/CardFace/" + card.data.GetName());
    }
}
