/// <summary>
/// Holds analytics event names and the numeric tab codes and string entrance codes sent with them,
/// plus two helpers that map a game setup or a theme type to a tab code. All event name strings in
/// the class are distinct. The codes only mean something within the event they go with, so the same
/// number in different groups, such as the many 1s, does not clash.
/// </summary>
public class StatCode
{
    /// <summary>
    /// Constant names don't always match their strings: BACKDROP_* send "background", the WING_BOX
    /// events send "flybox", POINT_CLICK_SUCCEED sends "point_enter" and WIN_GAME_NO_MAGIC sends
    /// "win_cards", so search by string when tracing an event.
    /// </summary>
    public const string OPEN_GAME = "solitaire_game_open";
    public const string START_GAME = "solitaire_game_begin";
    public const string WIN_GAME_SCORE = "solitaire_game_win";
    public const string FAIL_GAME = "solitaire_game_fail";
    public const string CLICK_MAGIC_STICK = "solitaire_magic_click";
    public const string TOGGLE_SOUND_EFFECT = "solitaire_soundeffect";
    public const string TOGGLE_AUTO_HINT = "solitaire_autohint";
    public const string USE_MAGIC_STICK = "solitaire_magic_use";
    public const string WIN_GAME_TIME = "solitaire_win_time";
    public const string WIN_GAME_MOVE = "solitaire_win_move";
    public const string WIN_GAME_NO_MAGIC = "solitaire_win_cards";
    public const string HINT = "solitaire_hint";
    public const string UNDO = "solitaire_undo";
    public const string REPLAY = "solitaire_game_replay";
    public const string CLICK_PAY = "solitaire_pay_click";
    public const string BUY_PAY = "solitaire_pay_buy";
    public const string POINT_CLICK_SUCCEED = "solitaire_point_enter";
    public const string POINT_CLICK_FAIL = "solitaire_point_fail";
    public const string POINT_BUY = "solitaire_point_buy";
    public const string POINT_SHOW = "solitaire_point_show";
    public const string COINS_SHOW = "solitaire_coin";
    public const string REWARDED_VIDEO_READY = "solitaire_video_ready";
    public const string REWARDED_VIDEO_SHOW = "solitaire_video_start";
    public const string BACKDROP_UNLOCK = "solitaire_background_unlock";
    public const string BACKDROP_USE = "solitaire_background_use";
    public const string BACKDROP_REFRESH = "solitaire_theme_refresh";
    public const string CARDBACK_UNLOCK = "solitaire_cardback_unlock";
    public const string CARDBACK_USE = "solitaire_cardback_use";
    public const string CARDFACE_UNLOCK = "solitaire_cardface_unlock";
    public const string CARDFACE_USE = "solitaire_cardface_use";
    public const string THEME_UNLOCK = "solitaire_theme_unlock";
    public const string THEME_USE = "solitaire_theme_use";
    public const string CLICK_BOTTOM_MENU = "solitaire_bottom_click";
    public const string CHEST_REWARD = "solitaire_reward";
    public const string SHOW_WING_BOX = "solitaire_flybox_show";
    public const string CLICK_WING_BOX = "solitaire_flybox_click";
    public const string END_PRESET_GAME = "solitaire_newplayer_round";
    public const string DAILY_CHALLENGE_ENTER = "solitaire_daily_enter";
    public const string DAILY_CHALLENGE_REWARD = "solitaire_daily_reward";
    public const string DAILY_BUBBLE_SHOW = "solitaire_bubbles_show";
    public const string DIALOG_GAME_EVENT_PACK_SHOW = "solitaire_eventgift_show";
    public const string COINS_BALANCE_CHANGE_SRC = "solitaire_coin_change";
    public const string COINS_BALANCE_CHANGE_DST = "solitaire_coin_total";

    // Tab
    public const int TAB_REWARDED_VIDEO_UNITY = 1;
    /// <summary>
    /// Pay tabs number the products from remove-ads at 1 through the coin packs to the big pack at
    /// 6. TAB_REWARDED_VIDEO_UNITY and TAB_POINTS_PAY_COINS_2500 also use 1, each within its own
    /// event.
    /// </summary>
    public const int TAB_PAY_REMOVE_ADS = 1;
    public const int TAB_PAY_COINS_2500 = 2;
    public const int TAB_PAY_COINS_5500 = 3;
    public const int TAB_PAY_COINS_10000 = 4;
    public const int TAB_PAY_COINS_27000 = 5;
    public const int TAB_PAY_BIG_PACK = 6;
    public const int TAB_POINTS_PAY_COINS_2500 = 1;
    /// <summary>
    /// Preset game outcome code: 0 for a loss, 1 for a win.
    /// </summary>
    public const int TAB_LOSE_PRESET_GAME = 0;
    public const int TAB_WIN_PRESET_GAME = 1;

    // Entrance
    public const string ENTRANCE_COIN_SHOW_CLICK = "1";
    /// <summary>
    /// Entrance codes are strings, not ints, and restart at "1" in each family: coin show, points,
    /// pay, rewarded video, open game and backdrop unlock.
    /// </summary>
    public const string ENTRANCE_COIN_SHOW_LACK = "2";
    public const string ENTRANCE_POINTS_COIN_DIALOG = "1";
    public const string ENTRANCE_PAY_FROM_DIALOG_GAME = "1";
    public const string ENTRANCE_PAY_FROM_CUSTOM_SCENE = "2";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_MAGIC_STICK = "1";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_CHEST = "2";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_WING_BOX = "3";
    /// <summary>
    /// The open-game entrances "1" to "5" record which dialog, or app start, began the game.
    /// </summary>
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME = "1";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_DEAD_END = "2";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME_RESULT = "3";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_SETTINGS = "4";
    public const string ENTRANCE_OPEN_GAME_FROM_START_APP = "5";
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_PURCHASE = "1";
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_REDEEM = "2";
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_CHEST = "3";

    // InnerStoreWindow
    public const string INNER_STORE_BACKDROP_GET_THUMB = "solitaire_background_preview";
    public const string INNER_STORE_BACKDROP_DOWNLOAD = "solitaire_background_download";
    public const string INNER_STORE_THEME_GET_THUMB = "solitaire_theme_preview";
    public const string INNER_STORE_THEME_DOWNLOAD = "solitaire_theme_download";
    public const string INNER_STORE_CARDBACK_GET_THUMB = "solitaire_cardback_preview";
    public const string INNER_STORE_CARDBACK_DOWNLOAD = "solitaire_cardback_download";
    public const string INNER_STORE_CARDFACE_GET_THUMB = "solitaire_cardface_preview";
    public const string INNER_STORE_CARDFACE_DOWNLOAD = "solitaire_cardface_download";
    /// <summary>
    /// Inner store result code: 1 for success, 0 for failure.
    /// </summary>
    public const int INNER_STORE_TAB_SUCCESS = 1;
    public const int INNER_STORE_TAB_FAILURE = 0;

    // UI
    public const string MODE_LEFT_HAND = "solitaire_lefthanded";
    /// <summary>
    /// Left-hand mode uses 1 for on and 2 for off, not 1 and 0.
    /// </summary>
    public const int TAB_MODE_LEFT_HAND_ON = 1;
    public const int TAB_MODE_LEFT_HAND_OFF = 2;
    /// <summary>
    /// Coin change sources run 1 to 7, and GetTab(ThemeConfigType) returns the purchase codes 4 to
    /// 7.
    /// </summary>
    public const int TAB_COINS_CHANGE_IAP = 1;
    public const int TAB_COINS_CHANGE_CHEST_REWARD = 2;
    public const int TAB_COINS_CHANGE_REDEEM = 3;
    public const int TAB_COINS_CHANGE_BUY_BACKDROP = 4;
    public const int TAB_COINS_CHANGE_BUY_THEME = 5;
    public const int TAB_COINS_CHANGE_BUY_CARD_BACK = 6;
    public const int TAB_COINS_CHANGE_BUY_CARD_FACE = 7;

    /// <summary>
    /// Daily challenge gives 7 whatever the scoring. Otherwise STANDARD gives 1 or 2, VEGAS 3 or 4
    /// and VEGAS_CUMULATIVE 5 or 6, the lower for a draw count of 1 and the higher for any other
    /// count; e.g. Vegas with draw 3 gives 4. An unmatched scoring gives 0.
    /// </summary>
    public static int GetTab(Game.Mode mode, ScoringMethod scoring, int drawCount)
    {
        if (mode == Game.Mode.DailyChallenge) {
            return 7;
        } else {
            switch (scoring) {
                case ScoringMethod.STANDARD:
                    return (drawCount == 1) ? 1 : 2;
                case ScoringMethod.VEGAS:
                    return (drawCount == 1) ? 3 : 4;
                case ScoringMethod.VEGAS_CUMULATIVE:
                    return (drawCount == 1) ? 5 : 6;
            }
            return 0;
        }
    }

    /// <summary>
    /// MainTheme maps to 5, Backdrop to 4, CardFace to 7 and CardBack to 6; any other type gives 0,
    /// which no coin change code uses.
    /// </summary>
    public static int GetTab(ThemeConfigType themeType)
    {
        switch (themeType) {
            case ThemeConfigType.MainTheme:
                return TAB_COINS_CHANGE_BUY_THEME;
            case ThemeConfigType.Backdrop:
                return TAB_COINS_CHANGE_BUY_BACKDROP;
            case ThemeConfigType.CardFace:
                return TAB_COINS_CHANGE_BUY_CARD_FACE;
            case ThemeConfigType.CardBack:
                return TAB_COINS_CHANGE_BUY_CARD_BACK;
        }
        return 0;
    }
}
