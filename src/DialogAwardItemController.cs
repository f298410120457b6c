/*
 * Award dialog that shows a backdrop bean's thumbnail and lets the player apply it. bean must be
 * set before Start, which requests the thumbnail. OnThumbnailCreated stores the texture and the
 * ownership flag that OnDestroy checks later.
 */
using UnityEngine;

public class DialogAwardItemController : DialogController
{
    [HideInInspector]
    public ThemeBean bean;
    [HideInInspector]
    public Game game;

    [SerializeField]
    private UnityEngine.UI.RawImage image;

    private bool needDestroy = false;

    /// <summary>
    /// The back key cannot close this dialog; only its buttons do.
    /// </summary>
    public override bool backCancelable
    {
        get
        {
            return false;
        }
    }

    protected override void Start()
    {
        ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.Backdrop, OnThumbnailCreated);
        base.Start();
    }

    /// <summary>
    /// Destroys the texture only when the loader passed ownership. Bundle textures are left alone.
    /// </summary>
    protected override void OnDestroy()
    {
        if (needDestroy)
        {
            Object.Destroy(image.texture);
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Saves the selection, dismisses, decrements the unseen backdrop counter, notifies listeners
    /// and then applies the backdrop. The steps after Dismiss still run in this call.
    /// </summary>
    public void OnClickButtonUse()
    {
        //存本地的数据，表示玩家只可以选择这个
        Prefs.Instance.SetInt("selected_background", bean.id);
        Prefs.Instance.Save();
        Dismiss();

        //未读数量-1
        Prefs.Instance.SetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT, Prefs.Instance.GetInt(Prefs.UNSEEN_NEW_BACKDROP_COUNT) - 1);
        Prefs.Instance.Save();
        Notification.Publisher.Instance.Publish(Prefs.UNSEEN_BACKDROP_CHANGE, null);

        GameTheme.instance.ChangeConfig(ThemeConfigType.Backdrop, bean.id + string.Empty);
        AppUtils.Upload101WithTab(StatCode.BACKDROP_USE, string.Empty, bean.tab);
    }

    private void OnThumbnailCreated(Texture2D tex, bool needDestroy)
    {
        image.texture = tex;
        // Stays false if the loader never calls back, so nothing is destroyed then.
        this.needDestroy = needDestroy;
    }

    public void OnClickButtonCancel()
    {
        Dismiss();
    }
}
