using UnityEngine;

/// <summary>
/// Values are implicit from 0 in declaration order. Inserting a member mid-list shifts every later
/// value.
/// </summary>
public enum Achievement
{

    DEAD_LEVEL_1, //挫折之首
    LEVEL_NO_DAMAGE, //无懈可击
    POINTS_12000,//厉害
    POINTS_25000, //炫酷
    POINTS_30000,//超酷
    GEM_LEVEL_ALL, //宝石猎人
    GEM_LEVEL_5000, //宝石闪亮
    GEM_LEVEL_10000, //宝石煜煜
    GEM_LEVEL_15000,  //宝石煜煜生辉
    COMBO_3, //迎合
    COMBO_9,//强悍
    COMBO_12,//锋利
    COMBO_15, //光速

    //普通连击
    COMBO_SMASH, //献祭
    COMBO_SQUEEZE, //进杆
    COMBO_TELEFRAG,//正义

    //世界星星数
    STARS_ALL, //明星
    STARS_WORLD_1, //星星之火
    STARS_WORLD_2, //星光熠熠
    STARS_WORLD_3, //星光璀璨
    STARS_WORLD_4, //群星荟萃
    STARS_WORLD_5, //星河州府
    STARS_WORLD_6, //繁星满地
    STARS_WORLD_7, //星光耀眼
    STARS_WORLD_8,  //华灯初上
    CHESTS_10, //万贯家财
    CHESTS_50, //珠光宝气
    CHESTS_100,//腰缠万贯

    //普通杀怪数
    KILL_ENEMY_50, //初露锋芒
    KILL_ENEMY_100, //锋芒毕露
    KILL_ENEMY_150, //来势凶凶
    KILL_ENEMY_200, //锐不可当
    KILL_ENEMY_500, //痛快淋漓
    KILL_ENEMY_1000,  //屠戮无数
    KILL_BOSS_NO_DAMAGE, //无往不胜


    //装备数量
    SUITS_None_10, //无可奈何
    SUITS_Arrow_10, //箭无虚发
    SUITS_Bomb_10,
    SUITS_Wings_10,
    SUITS_Snowball_10,
    SUITS_Diving_10,
    SUITS_Hook_10,
    SUITS_Electric_10,
    SUITS_Fire_10,

    //装备升级
    SUITS_LEVEL_2_MORE, //世事洞明
    SUITS_LEVEL_3_MORE,//人情练达
    SUITS_LEVEL_4_MORE, //出生入死


    //贴纸数量
    STICKERS_ALL, //集贴狂
    STICKERS_WORLD_1, //集贴者
    STICKERS_WORLD_2, //集贴客
    STICKERS_WORLD_3, //集贴家
    STICKERS_WORLD_4, //集贴师
    STICKERS_WORLD_5,  //集贴情圣
    STICKERS_WORLD_6, //集贴圣手
    STICKERS_WORLD_7,  //集贴妙手
    STICKERS_WORLD_8, //集贴大师
    ALBUM_PAGE_1, //册页启事
    ALBUM_PAGE_6, //册页要事
    ALBUM_PAGE_ALL, //册页富事
    KILL_BOSS_ALL, //无人能敌


    //总和
    MAX,

};

public enum AchievementTabState
{
    /// <summary>
    /// Null is 0, so it is the default for a field that has not been set.
    /// </summary>
    Null = 0,//未判断

    Locked, //被锁 
    Unlocked, //解锁

    Unread, //没有查看详情的条目
};

public enum AchievementState
{
    /// <summary>
    /// Doing is 0 and is the default state.
    /// </summary>
    Doing, //正在进行  圆圈进度
    Unclaimed, //达成(未认领)  感叹号
    Over, //完成(已认领)   打钩
};
