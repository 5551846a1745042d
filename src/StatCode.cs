/*
 * Collects analytics event keys and the parameter values sent with them, grouped by feature. The
 * string constants in the first regions are event names. The TAB_ and ENTRANCE_ constants after
 * them are values whose meaning depends on the key named in their region header, and the same
 * number recurs across groups, so a value only means something next to its key. GetTab folds game
 * mode, scoring method and draw count into one number.
 */
using UnityEngine;

public class StatCode
{
    #region 游戏流程
    /// <summary>
    /// Key strings don't always echo the constant name: START_GAME sends a key ending in begin and
    /// WIN_GAME_NO_MAGIC one ending in cards, so search by the string itself.
    /// </summary>
    public const string OPEN_GAME = "solitaire_game_open";                      // 启动纸牌→参数：入口
    public const string START_GAME = "solitaire_game_begin";                    // 开始游戏-参数：mode（0~5）
    public const string WIN_GAME_SCORE = "solitaire_game_win";                  // 玩家胜利-参数：收到的总步数、用时、分值type对应的值
    public const string FAIL_GAME = "solitaire_game_fail";                      // 玩家失败
    #endregion

    #region 游戏功能
    public const string CLICK_MAGIC_STICK = "solitaire_magic_click";            // 玩家点击魔法棒-参数：firstRequest
    public const string TOGGLE_SOUND_EFFECT = "solitaire_soundeffect";          // 玩家”开启/关闭"音效-参数：音效开启状态
    public const string TOGGLE_AUTO_HINT = "solitaire_autohint";                // 玩家”开启/关闭“自动暗示-参数：自动暗示开启状态
    public const string USE_MAGIC_STICK = "solitaire_magic_use";                // 玩家使用魔法棒-参数：showVideoAd
    public const string WIN_GAME_TIME = "solitaire_win_time";                   // 玩家胜利-参数：time 
    public const string WIN_GAME_MOVE = "solitaire_win_move";                   // 玩家胜利-参数：move 
    public const string WIN_GAME_NO_MAGIC = "solitaire_win_cards";              // 玩家胜利-参数：该局游戏是否没有使用魔法棒（0：用过 1：没用过）
    public const string HINT = "solitaire_hint";                                // 玩家点击Next Clue按钮
    public const string UNDO = "solitaire_undo";                                // 玩家点击Undo按钮
    public const string REPLAY = "solitaire_game_replay";                       // 玩家点击Replay按钮-参数：玩法（Klondike）、难度、检查器最大值
    #endregion

    #region 支付相关
    /// <summary>
    /// Two regions below name this key: one holds TAB_PAY_ tab values, the other ENTRANCE_PAY_
    /// entrance values.
    /// </summary>
    public const string CLICK_PAY = "solitaire_pay_click";                      // 玩家打开商店界面-参数：入口参数
    /// <summary>
    /// Its listed values 1 to 4 are TAB_PAY_REMOVE_ADS through TAB_PAY_COINS_10000.
    /// </summary>
    public const string BUY_PAY = "solitaire_pay_buy";                          // 玩家购买商店物品-参数：（1 无广告，2 2500金币，3 5500金币，4 10000金币）
    public const string POINT_CLICK_SUCCEED = "solitaire_point_enter";          // 玩家成功点击积分数字
    public const string POINT_CLICK_FAIL = "solitaire_point_fail";              // 玩家失败点击积分数字
    /// <summary>
    /// The value 1 sent here is TAB_POINTS_PAY_COINS_2500.
    /// </summary>
    public const string POINT_BUY = "solitaire_point_buy";                      // 玩家使用积分兑换金币-参数：（1 2500金币）
    public const string POINT_SHOW = "solitaire_point_show";                    // 计分牌
    /// <summary>
    /// Its entrance values are the ENTRANCE_COIN_SHOW_ constants.
    /// </summary>
    public const string COINS_SHOW = "solitaire_coin";                          // 玩家金币停留数

    /// <summary>
    /// Both video keys take an entrance from the ENTRANCE_REWARDED_VIDEO_FROM_ constants.
    /// </summary>
    public const string REWARDED_VIDEO_READY = "solitaire_video_ready";         // 观看视频加载成功
    public const string REWARDED_VIDEO_SHOW = "solitaire_video_start";          // 开始播放
    #endregion

    #region 商店相关
    /// <summary>
    /// The unlock and use keys take the ENTRANCE_UNLOCK_BACKDROP_ values as their entrance.
    /// </summary>
    public const string BACKDROP_UNLOCK = "solitaire_background_unlock";        // 背景商店-参数：解锁背景的 背景名称
    public const string BACKDROP_USE = "solitaire_background_use";              // 背景商店-参数：使用背景的 背景名称
    /// <summary>
    /// Despite its name, this sends a key with the theme prefix, distinct from THEME_UNLOCK and
    /// THEME_USE.
    /// </summary>
    public const string BACKDROP_REFRESH = "solitaire_theme_refresh";           // 玩家点击商店界面刷新
    public const string CARDBACK_UNLOCK = "solitaire_cardback_unlock";          // 卡背商店-参数：解锁卡背的 卡背名称
    public const string CARDBACK_USE = "solitaire_cardback_use";                // 卡背商店-参数：使用卡背的 卡背名称
    public const string CARDFACE_UNLOCK = "solitaire_cardface_unlock";          // 卡面商店-参数：解锁卡面的 卡面名称
    public const string CARDFACE_USE = "solitaire_cardface_use";                // 卡面商店-参数：使用卡面的 卡面名称
    public const string THEME_UNLOCK = "solitaire_theme_unlock";                // 主题商店-参数：解锁卡面的 主题名称
    public const string THEME_USE = "solitaire_theme_use";                      // 主题商店-参数：使用卡面的 主题名称
    #endregion

    #region 底栏相关
    public const string CLICK_BOTTOM_MENU = "solitaire_bottom_click";           // 玩家点击底栏（1）
    #endregion

    #region 宝箱相关
    public const string CHEST_REWARD = "solitaire_reward";                      // 玩家得到宝箱奖励
    #endregion

    #region 翅膀相关
    public const string SHOW_WING_BOX = "solitaire_flybox_show";                // 玩家看到翅膀盒子
    public const string CLICK_WING_BOX = "solitaire_flybox_click";              // 玩家点击翅膀盒子
    #endregion

    #region 新手期预设游戏相关
    /// <summary>
    /// Its result is TAB_LOSE_PRESET_GAME or TAB_WIN_PRESET_GAME.
    /// </summary>
    public const string END_PRESET_GAME = "solitaire_newplayer_round";          // 新手引导最后一局游戏结束
    #endregion

    #region 每日挑战/限定关卡统计
    public const string DAILY_CHALLENGE_ENTER = "solitaire_daily_enter";        // 点击每日挑战按钮
    /// <summary>
    /// Lose 0 and win 1 match the preset game values further down.
    /// </summary>
    public const string DAILY_CHALLENGE_REWARD = "solitaire_daily_reward";      // 属性lose:0,win:1
    public const string DAILY_BUBBLE_SHOW = "solitaire_bubbles_show";           // 每日挑战气泡（或limited礼盒）出现
    /// <summary>
    /// The name and the key differ: the key speaks of an event gift.
    /// </summary>
    public const string DIALOG_GAME_EVENT_PACK_SHOW = "solitaire_eventgift_show";// 玩法界面Limited大礼包气泡出现
    #endregion

    #region 点击商店
    // key : solitaire_pay_click
    // value: 参数tab取值
    public const int TAB_REWARDED_VIDEO_UNITY = 1;  // unity激励视频tab
    public const int TAB_PAY_REMOVE_ADS = 1;
    public const int TAB_PAY_COINS_2500 = 2;
    public const int TAB_PAY_COINS_5500 = 3;
    public const int TAB_PAY_COINS_10000 = 4;
    public const int TAB_PAY_COINS_27000 = 5;
    /// <summary>
    /// Tab values rise by one per shop item, from 1 to 6.
    /// </summary>
    public const int TAB_PAY_BIG_PACK = 6;
    #endregion

    #region 玩家使用积分兑换金币
    // key : solitaire_point_buy
    // value: 参数tab取值
    public const int TAB_POINTS_PAY_COINS_2500 = 1;
    #endregion

    #region 预设关卡胜负
    // key : solitaire_newplayer_round
    // value: 参数tab取值
    public const int TAB_LOSE_PRESET_GAME = 0;
    /// <summary>
    /// Lose is 0 and win is 1, unlike the left-hand switch, which starts at 1.
    /// </summary>
    public const int TAB_WIN_PRESET_GAME = 1;
    #endregion
    
    #region 金币页面显示 商城按钮
    // key：solitaire_coin 
    // value: 参数entrance取值
    public const string ENTRANCE_COIN_SHOW_CLICK = "1";     // 点击浏览商城
    public const string ENTRANCE_COIN_SHOW_LACK = "2";      // 金币不足自动浏览商城
    /// <summary>
    /// Shares the string "1" with ENTRANCE_COIN_SHOW_CLICK; only the key sent with it tells them
    /// apart.
    /// </summary>
    public const string ENTRANCE_POINTS_COIN_DIALOG = "1";      // 积分金币对话框

    #endregion

    #region 支付  solitaire_pay_click
    // key：solitaire_pay_click
    public const string ENTRANCE_PAY_FROM_DIALOG_GAME = "1";    // 从游戏界面打开
    /// <summary>
    /// Entrance values are declared as strings, unlike the int tab values.
    /// </summary>
    public const string ENTRANCE_PAY_FROM_CUSTOM_SCENE = "2";   // 从自定义场景打开
    #endregion

    #region 激励视频  solitaire_video_ready solitaire_video_start solitaire_win_gold solitaire_no_gold
    // key：solitaire_video_ready solitaire_video_start solitaire_win_gold solitaire_no_gold
    public const string ENTRANCE_REWARDED_VIDEO_FROM_MAGIC_STICK = "1";     // 魔法棒
    public const string ENTRANCE_REWARDED_VIDEO_FROM_CHEST = "2";           // 宝箱
    public const string ENTRANCE_REWARDED_VIDEO_FROM_WING_BOX = "3";        // 翅膀盒子
    #endregion

    #region 玩法开始界面  entrance
    // key：solitaire_game_open 
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME = "1";          // 从玩法界面打开
    /// <summary>
    /// These five values, 1 to 5, are the entrance parameter of OPEN_GAME.
    /// </summary>
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_DEAD_END = "2";      // 从死局界面打开
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME_RESULT = "3";   // 从游戏结果界面打开
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_SETTINGS = "4";      // 从设置界面打开
    public const string ENTRANCE_OPEN_GAME_FROM_START_APP = "5";            // 从启动页打开
    #endregion

    #region 背景商店   entrance 
    // key：
    // solitaire_background_unlock
    // solitaire_background_use
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_PURCHASE = "1";      // 金币购买 
    /// <summary>
    /// The region header pairs these values with both the unlock key and the use key.
    /// </summary>
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_REDEEM = "2";        // 兑换码 
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_CHEST = "3";         // 宝箱获得
    #endregion

    #region 内商店 thumb和资源下载计数统计
    // key：
    // solitaire_background_preview 缩略图
    // solitaire_background_download 资源
    public const string INNER_STORE_BACKDROP_GET_THUMB = "solitaire_background_preview";
    /// <summary>
    /// Each store item type has a preview key and a download key, reported with
    /// INNER_STORE_TAB_SUCCESS or INNER_STORE_TAB_FAILURE as the result.
    /// </summary>
    public const string INNER_STORE_BACKDROP_DOWNLOAD = "solitaire_background_download";

    // solitaire_theme_preview 缩略图
    // solitaire_theme_download 资源
    public const string INNER_STORE_THEME_GET_THUMB = "solitaire_theme_preview";
    public const string INNER_STORE_THEME_DOWNLOAD = "solitaire_theme_download";

    //卡背
    // solitaire_cardback_preview 缩略图
    // solitaire_cardback_download 资源
    public const string INNER_STORE_CARDBACK_GET_THUMB = "solitaire_cardback_preview";
    public const string INNER_STORE_CARDBACK_DOWNLOAD = "solitaire_cardback_download";

    //卡面
    // solitaire_cardface_preview 缩略图
    // solitaire_cardface_download 资源
    public const string INNER_STORE_CARDFACE_GET_THUMB = "solitaire_cardface_preview";
    public const string INNER_STORE_CARDFACE_DOWNLOAD = "solitaire_cardface_download";

    // result取值
    public const int INNER_STORE_TAB_SUCCESS = 1;
    public const int INNER_STORE_TAB_FAILURE = 0;
    #endregion

    #region 设置左右手

    public const string MODE_LEFT_HAND = "solitaire_lefthanded";
    public const int TAB_MODE_LEFT_HAND_ON = 1;
    /// <summary>
    /// Off is 2, not 0, so a zero value matches neither state.
    /// </summary>
    public const int TAB_MODE_LEFT_HAND_OFF = 2;

    #endregion

    /// <summary>
    /// Daily challenge takes priority over scoring. Otherwise each scoring method takes a pair of
    /// values: odd for draw-one and even for any other count. Worked: VEGAS with a draw count of 3
    /// gives 4, DailyChallenge gives 7 whatever the scoring, and an unlisted scoring method gives
    /// 0.
    /// </summary>
    public static int GetTab(Game.Mode mode, ScoringMethod scoring, int drawCount)
    {
        if (mode == Game.Mode.DailyChallenge)
        {
            return 7;
        }
        switch (scoring)
        {
        case ScoringMethod.STANDARD:
            // Only a count of exactly 1 takes the odd value; 3, or even 0, takes the even one.
            return drawCount == 1 ? 1 : 2;
        case ScoringMethod.VEGAS:
            return drawCount == 1 ? 3 : 4;
        case ScoringMethod.VEGAS_CUMULATIVE:
            return drawCount == 1 ? 5 : 6;
        default:
            return 0;
        }
    }
}
