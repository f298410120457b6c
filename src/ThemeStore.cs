/*
 * Keeps one lazily built ThemeBeanResult per store category (backdrop, main theme, card back, card
 * face) and refreshes them from host replies. Each category getter seeds its list with local and
 * downloaded beans on first read, and each setter merges those same beans into a network result.
 * Start asks the host for all four stores. HandleStoreResult takes a JSON reply, stores it through
 * the matching setter and bumps an unseen-new counter when the store version grows. It then
 * invokes the screen callbacks registered for that category. RequestRefresh asks the host again
 * only while a category still lacks network data.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ThemeStore : MonoBehaviour
{
    private const string TAG = "[ThemeStore] -> ";
    /// <summary>
    /// Set in Awake, so it refers to whichever ThemeStore component woke last.
    /// </summary>
    private static ThemeStore sInstance;

    private ThemeBeanResult mBackdropData;
    private ThemeBeanResult mThemeData;
    private ThemeBeanResult mCardBackData;
    private ThemeBeanResult mCardFaceData;

    /// <summary>
    /// Holds one multicast callback per category. UnregisterRefreshCallback deletes a key once its
    /// delegate list is empty, so emptied categories don't linger.
    /// </summary>
    private Dictionary<ThemeConfigType, OnRefreshComplete> refreshCallbackDic = new Dictionary<ThemeConfigType, OnRefreshComplete>();

    /// <summary>
    /// Creating the store here relies on AddComponent running Awake at once on the new active
    /// GameObject, which assigns sInstance before the return.
    /// </summary>
    public static ThemeStore Instance
    {
        get
        {
            if (sInstance == null)
            {
                ThemeStore.Init();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Each call builds a new GameObject. Calling it while a store exists creates a second one
    /// whose Awake replaces sInstance.
    /// </summary>
    public static void Init()
    {
        GameObject storeGO = new GameObject("ThemeStore");
        storeGO.AddComponent<ThemeStore>();
    }

    /// <summary>
    /// On first read the getter builds a result holding only local and downloaded backdrop beans,
    /// sorted. hasLoadNetData stays false, so RequestRefresh will still ask the host.
    /// </summary>
    public ThemeBeanResult backdropData
    {
        get
        {
            if (mBackdropData == null)
            {
                mBackdropData = new ThemeBeanResult();
                mBackdropData.allList = new List<ThemeBean>();
                AddLocalResource(ThemeConfigType.Backdrop, mBackdropData.allList);
            }
            return mBackdropData;
        }
        // Keeps the passed object and creates allList if the reply had none. It then appends local
        // and downloaded backdrops not already present and re-sorts the merged list.
        set
        {
            mBackdropData = value;
            if (mBackdropData.allList == null)
            {
                mBackdropData.allList = new List<ThemeBean>();
            }
            AddLocalResource(ThemeConfigType.Backdrop, mBackdropData.allList);
        }
    }


    /// <summary>
    /// Same lazy seeding as backdropData, and sorted as well.
    /// </summary>
    public ThemeBeanResult themeData
    {
        get
        {
            if (mThemeData == null)
            {
                mThemeData = new ThemeBeanResult();
                mThemeData.allList = new List<ThemeBean>();
                AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList, true);
            }
            return mThemeData;
        }
        set
        {
            mThemeData = value;
            if (mThemeData.allList == null)
            {
                mThemeData.allList = new List<ThemeBean>();
            }
            // A result marked as network data keeps its server order, with local and downloaded
            // themes appended at the end unsorted. Only an unmarked result gets sorted.
            if (!mThemeData.hasLoadNetData)
            {
                AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList, true);
            }
            else
            {
                AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList, false);
            }
        }
    }

    /// <summary>
    /// Card backs follow the backdrop pattern: a lazy sorted seed, and a setter that merges and
    /// re-sorts.
    /// </summary>
    public ThemeBeanResult cardBackData
    {
        get
        {
            if (mCardBackData == null)
            {
                mCardBackData = new ThemeBeanResult();
                mCardBackData.allList = new List<ThemeBean>();
                AddLocalResource(ThemeConfigType.CardBack, mCardBackData.allList);
            }
            return mCardBackData;
        }
        set
        {
            mCardBackData = value;
            if (mCardBackData.allList == null)
            {
                mCardBackData.allList = new List<ThemeBean>();
            }
            AddLocalResource(ThemeConfigType.CardBack, mCardBackData.allList);
        }
    }

    /// <summary>
    /// Card faces follow the same pattern as card backs.
    /// </summary>
    public ThemeBeanResult cardFaceData
    {
        get
        {
            if (mCardFaceData == null)
            {
                mCardFaceData = new ThemeBeanResult();
                mCardFaceData.allList = new List<ThemeBean>();
                AddLocalResource(ThemeConfigType.CardFace, mCardFaceData.allList);
            }
            return mCardFaceData;
        }
        set
        {
            mCardFaceData = value;
            if (mCardFaceData.allList == null)
            {
                mCardFaceData.allList = new List<ThemeBean>();
            }
            AddLocalResource(ThemeConfigType.CardFace, mCardFaceData.allList);
        }
    }


    /// <summary>
    /// Registers this component as the singleton and keeps it alive across scene loads.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
        GameObject.DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Sends one request per store category on the first frame. Each request code has a matching
    /// _RESPONSE case in HandleStoreResult.
    /// </summary>
    private void Start()
    {
        //新皮肤商城
        AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE_BACKDROP, 0, 0);
        //新卡背商城
        AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE_CARD_BACK, 0, 0);
        //新卡面商城
        AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE_CARD_FACE, 0, 0);
        //新主题商城
        AppUtils.SendHostMessage(Message.HOME_UPDATE_THEME_STORE, 0, 0);
    }

    private void Update()
    {
    }

    // 处理联网结果
    public void HandleStoreResult(string jsonStr)
    {
        // message.extra carries the store JSON. It is parsed twice: once here into beans and once
        // below for the version block.
        Message message = Message.Obtain(jsonStr);
        ThemeBeanResult themeBeanResult = ThemeStoreParaser.GetThemeBeanResult(message.extra);
        // Thumbnail downloads start for every listed bean before the data is stored.
        ThemeThumbLoader.instance.LoadThumbs(themeBeanResult.allList);
        // Set before the setters run, so the themeData setter skips sorting and RequestRefresh
        // stops asking for this category.
        themeBeanResult.hasLoadNetData = true;
        ThemeConfigType itemType = ThemeConfigType.Undefined;
        string unseenNewItemPrefKey = string.Empty;
        string itemChangeObserverNotifyKey = string.Empty;
        string itemStoreVersionPrefKey = string.Empty;

        // Each case stores the result through its property setter, which merges in local beans. It
        // also picks the pref and notification keys used by the version check below.
        switch (message.what)
        {
            case Message.HOME_UPDATE_THEME_STORE_BACKDROP_RESPONSE:
                //读取版本
                backdropData = themeBeanResult;
                itemType = ThemeConfigType.Backdrop;
                unseenNewItemPrefKey = Prefs.UNSEEN_NEW_BACKDROP_COUNT;
                itemChangeObserverNotifyKey = Prefs.UNSEEN_BACKDROP_CHANGE;
                itemStoreVersionPrefKey = Prefs.STORE_VERSION_BACKDROP;
                break;
            case Message.HOME_UPDATE_THEME_STORE_RESPONSE:
                themeData = themeBeanResult;
                itemType = ThemeConfigType.MainTheme;

                //读取版本
                itemStoreVersionPrefKey = Prefs.STORE_VERSION_THEME;

                unseenNewItemPrefKey = Prefs.UNSEEN_NEW_THEME_COUNT;
                itemChangeObserverNotifyKey = Prefs.UNSEEN_THEME_CHANGE;
                break;
            case Message.HOME_UPDATE_THEME_STORE_CARD_FACE_RESPONSE:
                cardFaceData = themeBeanResult;
                itemType = ThemeConfigType.CardFace;
                unseenNewItemPrefKey = Prefs.UNSEEN_NEW_CARDFACE_COUNT;
                itemChangeObserverNotifyKey = Prefs.UNSEEN_CARDFACE_CHANGE;

                //读取版本
                itemStoreVersionPrefKey = Prefs.STORE_VERSION_CARDFACE;
                break;
            case Message.HOME_UPDATE_THEME_STORE_CARD_BACK_RESPONSE:
                cardBackData = themeBeanResult;
                itemType = ThemeConfigType.CardBack;
                unseenNewItemPrefKey = Prefs.UNSEEN_NEW_CARDBACK_COUNT;
                itemChangeObserverNotifyKey = Prefs.UNSEEN_CARDBACK_CHANGE;

                //读取版本
                itemStoreVersionPrefKey = Prefs.STORE_VERSION_CARDBACK;
                break;
            // Unknown message codes store nothing and skip the refresh callbacks.
            default:
                itemType = ThemeConfigType.Undefined;
                break;
        }

        JSONClass rootJson = SimpleJSON.JSON.Parse(message.extra).AsObject;

        JSONClass versionJson = rootJson["version"].AsObject;
        //新版本，可以用来识别
        int newVersion = versionJson["updateversion"].AsInt;
        int oldVersion = Prefs.Instance.GetInt(itemStoreVersionPrefKey);
        //如果新版本大于老版本，数量加一并且重新缓存；
        if (oldVersion < newVersion)
        {
            // Example: a stored version of 3 and an incoming 4 raise the unseen counter by one and
            // store 4. A later reply still at 4 changes nothing.
            Prefs.Instance.SetInt(unseenNewItemPrefKey, Prefs.Instance.GetInt(unseenNewItemPrefKey) + 1);
            Prefs.Instance.SetInt(itemStoreVersionPrefKey, newVersion);
            Prefs.Instance.Save();
            // The award dialog publishes UNSEEN_BACKDROP_CHANGE after decrementing the same
            // counter, so both increments and decrements notify one key.
            Notification.Publisher.Instance.Publish(itemChangeObserverNotifyKey, null);
        }

        // Screen callbacks run last, after the new data and counters are in place.
        if (itemType != ThemeConfigType.Undefined && refreshCallbackDic.ContainsKey(itemType))
        {
            refreshCallbackDic[itemType].Invoke();
        }
    }

    // 请求刷新资源
    public void RequestRefresh(ThemeConfigType type)
    {
        // Maps the category to its request code. Any unlisted type yields -1 and returns without
        // sending.
        int sendMsgType = -1;

        switch (type)
        {
            case ThemeConfigType.Backdrop:
                sendMsgType = Message.HOME_UPDATE_THEME_STORE_BACKDROP;
                break;
            case ThemeConfigType.CardBack:
                sendMsgType = Message.HOME_UPDATE_THEME_STORE_CARD_BACK;
                break;
            case ThemeConfigType.CardFace:
                sendMsgType = Message.HOME_UPDATE_THEME_STORE_CARD_FACE;
                break;
            case ThemeConfigType.MainTheme:
                sendMsgType = Message.HOME_UPDATE_THEME_STORE;
                break;
            default:
                sendMsgType = -1;
                break;
        }
        if (sendMsgType < 0)
        {
            return;
        }

        // GetResourceData goes through the lazy getters, so this call also seeds local data. Once
        // a network reply has been stored, no further request is sent for that category.
        if (!GetResourceData(type).hasLoadNetData)
        {
            Debug.Log(TAG + "RequestRefresh-> type = " + type + " sendHostMessage");
            AppUtils.SendHostMessage(sendMsgType, 0, 0);
        }
    }

    // 注册界面刷新回调
    public void RegisterRefreshCallback(ThemeConfigType type, OnRefreshComplete callback)
    {
        // Several screens can listen to one category; their callbacks are combined into one
        // multicast delegate.
        if (refreshCallbackDic.ContainsKey(type))
        {
            refreshCallbackDic[type] += callback;
        }
        else
        {
            refreshCallbackDic.Add(type, callback);
        }
    }

    // 反注册界面刷新回调
    public void UnregisterRefreshCallback(ThemeConfigType type, OnRefreshComplete callback)
    {
        if (refreshCallbackDic.ContainsKey(type))
        {
            // Removing the last callback leaves null, and the key is then dropped so
            // HandleStoreResult's ContainsKey check skips the category.
            refreshCallbackDic[type] -= callback;
            if (refreshCallbackDic[type] == null)
            {
                refreshCallbackDic.Remove(type);
            }
        }
    }

    /// <summary>
    /// Returns every downloaded bundle as a bean, whatever its category; AddLocalResource filters
    /// by type.
    /// </summary>
    private List<ThemeBean> GetDownloadedAssetList()
    {
        List<ThemeBean> list = new List<ThemeBean>();
        JSONArray jsonArray = AssetBundleUtils.GetDownloadedAssetArr();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            ThemeBean bean = ThemeParser.GetBean((string)jsonArray[i]);
            list.Add(bean);
        }
        return list;
    }

    /// <summary>
    /// Example order: winCount 1, winCount 3, then weight 0, weight 5, weight -2. List.Sort is not
    /// stable, so beans that compare equal may change their relative order.
    /// </summary>
    private void SortListData(List<ThemeBean> resource)
    {
        //排序
        resource.Sort(delegate (ThemeBean x, ThemeBean y)
        {
            // Beans with a positive winCount come first, in ascending order, and equal counts
            // compare equal.
            if (x.winCount > 0 && y.winCount <= 0)
            {
                return -1;
            }
            if (x.winCount <= 0 && y.winCount > 0)
            {
                return 1;
            }
            if (x.winCount > 0 && y.winCount > 0)
            {
                if (x.winCount < y.winCount)
                {
                    return -1;
                }
                return x.winCount > y.winCount ? 1 : 0;
            }


            // Among the remaining beans, weight 0 comes first, then positive weights ascending,
            // then negative weights, which compare equal among themselves.
            if (x.weight == 0 && y.weight != 0)
            {
                return -1;
            }
            if (x.weight != 0 && y.weight == 0)
            {
                return 1;
            }
            if (x.weight > 0 && y.weight > 0)
            {
                if (x.weight < y.weight)
                {
                    return -1;
                }
                return x.weight > y.weight ? 1 : 0;
            }
            if (x.weight > 0 && y.weight < 0)
            {
                return -1;
            }
            if (x.weight < 0 && y.weight > 0)
            {
                return 1;
            }
            return 0;
        });

        //把ID为1000000这个原始皮肤置为第一位
        int originIndex = resource.FindIndex(delegate (ThemeBean obj) { return obj.id == 1000000; });
        // After sorting, the bean with id 1000000, if present, is moved to index 0 whatever its
        // rank.
        if (originIndex >= 0 && originIndex < resource.Count)
        {
            ThemeBean original = resource[originIndex];
            resource.RemoveAt(originIndex);
            resource.Insert(0, original);
        }
    }

    private void AddLocalResource(ThemeConfigType type, List<ThemeBean> resource)
    {
        AddLocalResource(type, resource, true);
    }

    /// <summary>
    /// Appends each local config bean for the type, then each downloaded bean of that type,
    /// skipping any the list already contains. With needSort false the existing order is kept and
    /// the additions go to the end.
    /// </summary>
    private void AddLocalResource(ThemeConfigType type, List<ThemeBean> resource, bool needSort)
    {
        string[] localResourceArray = ThemeLocalConfigReader.GetLocalResourceArray(type);

        for (int i = 0; i < localResourceArray.Length; i++)
        {
            ThemeBean themeBean = ThemeParser.GetBean(localResourceArray[i]);
            // List.Contains uses ThemeBean's Equals, so a bean already added from the network
            // reply is not added twice.
            if (!resource.Contains(themeBean))
            {
                resource.Add(themeBean);
            }
        }
        //AddDownloadedResource

        List<ThemeBean> downloadedList = GetDownloadedAssetList();
        foreach (ThemeBean downloadedBean in downloadedList)
        {
            if (!resource.Contains(downloadedBean) && type == downloadedBean.type)
            {
                resource.Add(downloadedBean);
            }
        }

        if (needSort)
            SortListData(resource);
    }

    /// <summary>
    /// Returns the cached result for a category through its property, creating it if needed. Any
    /// other type gets a new empty result with a null allList and hasLoadNetData false.
    /// </summary>
    public ThemeBeanResult GetResourceData(ThemeConfigType itemType)
    {
        ThemeBeanResult beanResult = new ThemeBeanResult();
        switch (itemType)
        {
            case ThemeConfigType.Backdrop:
                {
                    //需以此方式访问, 触发背景数据初始化
                    beanResult = backdropData;
                }
                break;

            case ThemeConfigType.CardBack:
                {
                    //需以此方式访问, 触发背景数据初始化
                    beanResult = cardBackData;
                }
                break;

            case ThemeConfigType.CardFace:
                {
                    //需以此方式访问, 触发背景数据初始化
                    beanResult = cardFaceData;
                }
                break;

            case ThemeConfigType.MainTheme:
                {
                    //需以此方式访问, 触发背景数据初始化
                    beanResult = themeData;
                }
                break;
        }
        return beanResult;
    }

    /// <summary>
    /// Callback type stored per category and fired after a reply for that category is handled.
    /// </summary>
    public delegate void OnRefreshComplete();
}
