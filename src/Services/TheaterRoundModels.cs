using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GenshinImpactMonitor.Services
{
    /// <summary>
    /// 幻想真境剧诗增益信息（奇物或抉择牌）
    /// </summary>
    public sealed record TheaterBoonInfo(
        string Name,
        string IconUrl,
        string Desc,
        int Level,
        bool IsEnhanced);

    /// <summary>
    /// 幻想真境剧诗单幕信息
    /// </summary>
    public sealed record TheaterRoundInfo(
        int RoundId,
        bool IsGetMedal,
        bool IsTarot,
        int TarotSerialNo,
        DateTime? FinishTimeLocal,
        List<TheaterAvatarInfo> Avatars,
        List<TheaterEnemyInfo> Enemies,
        List<TheaterBoonInfo> Buffs,
        List<TheaterBoonInfo> ChoiceCards);
}
