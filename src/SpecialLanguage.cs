/*
 * Supplies platform-specific text changes that Language.Initialize applies to the language table,
 * both chosen by Global.platform. ReplaceTexts rewrites words in the raw language file before
 * parsing. GetTexts builds extra key/value entries that are merged in afterwards. Only one
 * platform case has content; every other platform gets the text back unchanged and an empty
 * dictionary.
 */
using System.Collections.Generic;
using System;

public static class SpecialLanguage
{

    /// <summary>
    /// Uses the current platform and language, the pair Language.Initialize merges with.
    /// </summary>
    public static Dictionary<string, string> GetTexts()
    {
        return GetTexts(Global.platform, Language.CurrentLanguage);
    }

    /// <summary>
    /// 增加游戏内文本替换, 此方法为非重复型
    /// </summary>
    public static Dictionary<string, string> GetTexts(Platform platform, string language)
    {
        // A fresh dictionary on each call, filled with Add, which would throw if a key were listed
        // twice in the same case.
        var texts = new Dictionary<string, string>();
        switch (platform)
        {
            case Platform.Tencent:

                // These font entries use the JSON fields Language.Initialize reads, and their
                // numbers are FontType values: 0 and 1 for DefaultFont and LightFont, 3 for
                // InputFont.
                texts.Add("Config.Font0", "{ \"name\": \"Tensentype JiaLiCuYuanJ\",\t\"style\": \"AlwaysNormal\", \"outline\": 0.6, \"lineSpacing\": 1}");
                texts.Add("Config.Font1", "{ \"name\": \"Tensentype JiaLiCuYuanJ\",\t\"style\": \"AlwaysNormal\", \"outline\": 0.6, \"lineSpacing\": 1}");
                texts.Add("Config.Font3", "{ \"name\": \"Tensentype JiaLiCuYuanJ\",\t\"style\": \"AlwaysNormal\", \"outline\": 0.6, \"lineSpacing\": 1}");

                // 排行榜 “守护神”改为“排行榜”
                texts.Add("Leaderboard.title", "排行榜");

                // 体力增加
                texts.Add("Guide.spinsAdded", "奖励50点体力！");
                // 八点档改为绑定 QQ/微信
                texts.Add("Guide.facebookBonus", "新手奖励");

                // 真实世界 “恶人榜”
                texts.Add("UI.menu.badGuys", "恶人榜");
                texts.Add("AttackTarget.tab2", "恶人榜");
                texts.Add("AttackTarget.jokeNews5", "闻名遐迩的小偷");
                texts.Add("AttackTarget.jokeNews6", "SNH48的超级粉丝");
                texts.Add("AttackTarget.jokeNews7", "网购到停不下来");
                texts.Add("AttackTarget.jokeNews8", "只差一点满分，还说没考好");
                texts.Add("AttackTarget.jokeNews9", "拿到了BIG BANG的签名");
                texts.Add("AttackTarget.jokeNews10", "喜欢灌输人生鸡汤");
                texts.Add("AttackTarget.jokeNews11", "爱哭鼻子");
                texts.Add("AttackTarget.jokeNews12", "爱谈国事");
                texts.Add("AttackTarget.jokeNews13", "好像什么都懂的样子");

                texts.Add("BadGuys.title", "恶人榜");
                texts.Add("BadGuys.empty", "没人敢惹你");
                texts.Add("BadGuys.tips", "曾经攻击过你的海盗");

                // 89与QQ/微信关联
                texts.Add("Tencent.QQLoginFailed", "登录QQ失败，请稍后再试。");
                texts.Add("Tencent.QQLoginCanceled", "您已取消登录QQ。");
                texts.Add("Tencent.WXLoginFailed", "登录微信失败，请稍后再试。");
                texts.Add("Tencent.WXLoginCanceled", "您已取消登录微信。");
                texts.Add("Tencent.connectToQQ", "登录QQ");
                texts.Add("Tencent.connectToWX", "登录微信");
                texts.Add("Tencent.payError", "支付失败，请稍后再试");
                texts.Add("Tencent.payTokenInvalid", "登陆态过期，请重新登陆游戏");

                texts.Add("Tencent.Help.question0", "我怎么获得更多体力");
                texts.Add("Tencent.Help.question1", "我岛屿的建筑怎么没了？");
                texts.Add("Tencent.Help.question2", "我短时间连续被偷了几次！");
                texts.Add("Tencent.Help.question3", "我购买了体力 / 金币，但还没收到！");

                // The \n escapes become real line breaks in the strings, and Text renders them as
                // new lines.
                texts.Add("Tencent.Help.answer0", "1.首先，你每60分钟都可以获得6点体力。\n2.绑定你的QQ账号可一次性获得50点体力。\n3.可以去商店购买体力。\n4.过岛也会有越来越多的奖励哦！");
                texts.Add("Tencent.Help.answer1", "你的岛屿有可能会被其他海岛攻击，当你没有盾牌时，第一炮会破坏你的建筑，第二炮会彻底摧毁，在这之前，你有机会可以修复被破坏的建筑，请随时关注你的岛屿");
                texts.Add("Tencent.Help.answer2", "这是有可能发生的，如果你拥有很多金币而没有消费，当第一次被偷后，还是有可能成为其他玩家的财主，如果他门足够幸运，会再次偷到你的金币。");
                texts.Add("Tencent.Help.answer3", "你已经付了款，却还没收到物品，这种情况不太多见，一般都是立即发货，有时QQ或微信的商店可能需要一定时间通过你的请求。\n\n如果你24小时都没收到相关物品，请邮件support@help.example说明具体问题，需要提供UID，支付时间，支付金额，支付方式。");
                break;
            // Other platforms add nothing, so the merge leaves the parsed table as it is.
            default:
                break;
        }
        return texts;
    }

    /// <summary>
    /// Works on the whole raw file text before parsing, so keys and values alike are affected.
    /// </summary>
    public static string ReplaceTexts(string text)
    {
        switch (Global.platform)
        {
            case Platform.Tencent:
                text = text.Replace("财主", "土豪");
                
                // The spaced form needs its own call because Replace matches exact character
                // sequences only.
                text = text.Replace("财 主", "土 豪");
                break;
            default:
                break;
        }
        return text;
    }

}
