using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient : IDisposable
{
    /// <summary>
    /// Matches the first listed cookie name at the start of the string or after a semicolon, and
    /// captures its digits.
    /// </summary>
    private static readonly Regex LtuidCookieRegex = new("(?:^|;\\s*)(?:ltuid_v2|ltuid|account_id_v2|account_id)=(\\d+)", RegexOptions.Compiled);

    /// <summary>
    /// Hours are unbounded while minutes and seconds take one or two digits, e.g. "125:03:07".
    /// </summary>
    private static readonly Regex HhMmSsRegex = new(@"^(\d+):(\d{1,2}):(\d{1,2})$", RegexOptions.Compiled);
    private static readonly Regex MmSsRegex = new(@"^(\d+):(\d{1,2})$", RegexOptions.Compiled);
    private static readonly Regex DigitsRegex = new(@"\d+", RegexOptions.Compiled);
    private static readonly Regex ScheduleHeaderRegex = new(
        @"(?:Время|Период|Срок)\s+(?:проведения\s+|действия\s+|доступа\s+)?(?:молитвы|события|акции|испытания|ивента|набора)|(?:Время|Период)\s+(?:проведения|действия)|(?:Event|Wish|Banner)\s+(?:Duration|Period|Schedule)|Время\s+доступа",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex ScheduleStopRegex = new(
        @"〓|(?:Условия\s+участия|Описание\s+(?:молитвы|события)|Награды\s+события|Подробности|Event\s+Details|Wish\s+Details|Eligibility)",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Accepts year-first dates with / or - and day-first dates with . or /, each with an optional
    /// time with or without seconds.
    /// </summary>
    private static readonly Regex ScheduleDateTimeRegex = new(
        @"(?:(?<ymd>\d{4}[/-]\d{1,2}[/-]\d{1,2})|(?<dmy>\d{1,2}[./]\d{1,2}[./]\d{4}))(?:\s+(?<hms>\d{1,2}:\d{2}(?::\d{2})?))?",
        RegexOptions.Compiled);
    private static readonly Regex AnnouncementHrefRegex = new(
        "<a\\b[^>]*?\\bhref\\s*=\\s*[\"'](?<href>[^\"']+)[\"']",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex InlineHttpUrlRegex = new(
        @"https?://[^\s""'<>()]+",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// A quoted run of at least four characters, in guillemets or straight quotes.
    /// </summary>
    private static readonly Regex QuotedTitleRegex = new(@"[«""](?<q>[^»""]{4,})[»""]", RegexOptions.Compiled);
    private static readonly Regex NonWordCharsRegex = new(@"[^\p{L}\p{N}\s]+", RegexOptions.Compiled);
    private static readonly Regex MultiWhitespaceRegex = new(@"\s+", RegexOptions.Compiled);
    private static readonly Regex CustomTagRegex = new(@"</?t\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex BrTagRegex = new(@"<br\s*/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex BlockEndTagRegex = new(@"</(?:p|div|tr|li)\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex AnyHtmlTagRegex = new(@"<[^>]+>", RegexOptions.Compiled);
    private static readonly Regex HorizontalSpacesRegex = new(@"[ \t\r]+", RegexOptions.Compiled);
    private static readonly Regex SpacesAroundNewlineRegex = new(@" *\n *", RegexOptions.Compiled);
    /// <summary>
    /// Three or more newlines in a row.
    /// </summary>
    private static readonly Regex ExcessiveNewlinesRegex = new(@"\n{3,}", RegexOptions.Compiled);

    private sealed partial record OfficialArticleEntry(
        string NormalizedTitle,
        List<string> QuotedSubjects,
        string PrefixSubject,
        HashSet<string> Tokens,
        string ArticleUrl);

    private static (int ScheduleType, RoleCombatSeason Season)? ParseRoleCombatSeason(JsonElement item)
    {
        var scheduleId = 0;
        var scheduleType = 0;
        // Without a schedule object or usable times, both ends stay at the moment of parsing.
        var startLocal = DateTime.Now;
        var endLocal = DateTime.Now;

        if (item.TryGetProperty("schedule", out var schedule) && schedule.ValueKind == JsonValueKind.Object)
        {
            scheduleId = ReadInt(schedule, "schedule_id");
            scheduleType = ReadInt(schedule, "schedule_type");

            var startUnix = ReadLong(schedule, "start_time");
            var endUnix = ReadLong(schedule, "end_time");

            if (startUnix > 0)
            {
                // FromUnixTimeSeconds(...).LocalDateTime gives machine-local time. A missing or
                // non-positive value falls back to the text field, and then to DateTime.Now.
                startLocal = DateTimeOffset.FromUnixTimeSeconds(startUnix).LocalDateTime;
            }
            else if (TryReadScheduleDateTime(schedule, "start_date_time", out var parsedStart))
            {
                startLocal = parsedStart;
            }

            if (endUnix > 0)
            {
                endLocal = DateTimeOffset.FromUnixTimeSeconds(endUnix).LocalDateTime;
            }
            else if (TryReadScheduleDateTime(schedule, "end_date_time", out var parsedEnd))
            {
                endLocal = parsedEnd;
            }
        }

        var hasData = item.TryGetProperty("has_data", out var hasDataElement)
                      && hasDataElement.ValueKind == JsonValueKind.True;

        var difficulty = 0;
        var maxRound = 0;
        var coinNum = 0;
        var avatarBonusNum = 0;
        var rentCount = 0;
        var medal = 0;
        var tarotFinishedCount = 0;
        var tarotTotalCount = 0;
        var actMedals = new List<int>();

        if (item.TryGetProperty("stat", out var stat) && stat.ValueKind == JsonValueKind.Object)
        {
            difficulty = ReadInt(stat, "difficulty_id");
            maxRound = ReadInt(stat, "max_round_id");
            coinNum = ReadInt(stat, "coin_num");
            avatarBonusNum = ReadInt(stat, "avatar_bonus_num");
            rentCount = ReadInt(stat, "rent_cnt");
            // Zero is read as missing, so the alternate key is tried.
            if (rentCount == 0)
            {
                rentCount = ReadInt(stat, "friend_rent_cnt");
            }

            medal = ReadInt(stat, "medal_num");
            tarotFinishedCount = ReadInt(stat, "tarot_finished_cnt");
            tarotTotalCount = ReadInt(stat, "tarot_total_cnt");

            if (tarotTotalCount == 0)
            {
                tarotTotalCount = ReadInt(stat, "max_tarot_cnt");
            }

            // Entries may be numbers or numeric strings; anything else is dropped, so the list
            // count covers parsed entries only.
            if (stat.TryGetProperty("get_medal_round_list", out var medalRounds) && medalRounds.ValueKind == JsonValueKind.Array)
            {
                foreach (var entry in medalRounds.EnumerateArray())
                {
                    if (entry.ValueKind == JsonValueKind.Number && entry.TryGetInt32(out var n))
                    {
                        actMedals.Add(n);
                    }
                    else if (entry.ValueKind == JsonValueKind.String && int.TryParse(entry.GetString(), out var parsed))
                    {
                        actMedals.Add(parsed);
                    }
                }
            }
        }

        // Stat data overrides the has_data flag: any round reached or any positive star entry
        // marks the season as played, even if has_data is false or absent.
        if (maxRound > 0 || actMedals.Any(static value => value > 0))
        {
            hasData = true;
        }

        // The per-round list sets the maximum when present; otherwise the difficulty table does,
        // and unknown difficulties fall back to 10. For example, difficulty 3 with no list gives
        // 8, and a four-entry list gives 4 whatever the difficulty.
        var totalActSlots = actMedals.Count > 0
            ? actMedals.Count
            : difficulty switch
            {
                1 => 3,
                2 => 6,
                3 => 8,
                4 or 5 => 10,
                _ => 10
            };

        // Takes the larger of the positive list entries and medal_num, so neither source can lower
        // the other. For example, list [1,0,1] with medal 1 gives 2; an empty list with medal 3
        // gives 3.
        var starsEarned = actMedals.Count > 0
            ? Math.Max(actMedals.Count(static v => v > 0), medal)
            : medal;

        var totalUseTime = 0;
        var backupAvatars = new List<TheaterAvatarInfo>();
        var rounds = new List<TheaterRoundInfo>();
        var avatarRankDamage = (AbyssAvatarRank?)null;
        var avatarRankDefeat = (AbyssAvatarRank?)null;
        var avatarRankIncomingDamage = (AbyssAvatarRank?)null;
        var fastestActRank = (AbyssAvatarRank?)null;

        if (item.TryGetProperty("detail", out var detail) && detail.ValueKind == JsonValueKind.Object)
        {
            if (detail.TryGetProperty("backup_avatars", out var backupAvatarArr) && backupAvatarArr.ValueKind == JsonValueKind.Array)
            {
                foreach (var avatarItem in backupAvatarArr.EnumerateArray())
                {
                    var parsedAvatar = ParseTheaterAvatar(avatarItem);
                    if (parsedAvatar is not null)
                    {
                        backupAvatars.Add(parsedAvatar);
                    }
                }
            }

            if (detail.TryGetProperty("rounds_data", out var roundsData) && roundsData.ValueKind == JsonValueKind.Array)
            {
                foreach (var roundItem in roundsData.EnumerateArray())
                {
                    var parsedRound = ParseTheaterRound(roundItem);
                    if (parsedRound is not null)
                    {
                        rounds.Add(parsedRound);
                    }
                }
            }

            // Both spellings of the key are accepted, and the first one found is used.
            if (TryGetObjectProperty(detail, detail, "fight_statisic", out var fightStatistic)
                || TryGetObjectProperty(detail, detail, "fight_statistic", out fightStatistic))
            {
                totalUseTime = ReadDurationField(fightStatistic, "total_use_time");
                avatarRankDamage = ReadObjectAvatarRank(fightStatistic, "max_damage_avatar");
                avatarRankDefeat = ReadObjectAvatarRank(fightStatistic, "max_defeat_avatar");
                avatarRankIncomingDamage = ReadObjectAvatarRank(fightStatistic, "max_take_damage_avatar");
                fastestActRank = ReadDurationAvatarRank(fightStatistic, "shortest_avatar_list");
            }
        }

        if (rounds.Count > 0)
        {
            hasData = true;
        }

        // A zero count is treated as missing, so the value is recounted from the parsed rounds
        // flagged as tarot.
        if (tarotFinishedCount == 0)
        {
            tarotFinishedCount = rounds.Count(static r => r.IsTarot);
        }

        // With no total from the service, the total is at least 2 when any tarot round exists or
        // difficulty is 5. For example, 3 tarot rounds give 3, and difficulty 5 with none gives 2.
        // Otherwise it stays 0.
        if (tarotTotalCount == 0)
        {
            if (tarotFinishedCount > 0 || difficulty == 5)
            {
                tarotTotalCount = Math.Max(2, tarotFinishedCount);
            }
        }

        var season = new RoleCombatSeason(
            scheduleId,
            startLocal,
            endLocal,
            hasData,
            difficulty,
            maxRound,
            starsEarned,
            totalActSlots,
            tarotFinishedCount,
            tarotTotalCount,
            actMedals,
            coinNum,
            avatarBonusNum,
            rentCount,
            totalUseTime,
            backupAvatars,
            rounds,
            avatarRankDamage,
            avatarRankDefeat,
            avatarRankIncomingDamage,
            fastestActRank);

        // Every path returns a value, even when no schedule, stat or detail objects exist.
        return (scheduleType, season);
    }

    private static TheaterRoundInfo? ParseTheaterRound(JsonElement item)
    {
        if (item.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var roundId = ReadInt(item, "round_id");
        var tarotSerialNo = ReadInt(item, "tarot_serial_no");
        // A positive tarot serial number marks the round as tarot even without the flag. Rounds
        // with neither a positive id nor tarot status are dropped.
        var isTarot = ReadBoolFlag(item, "is_tarot") || tarotSerialNo > 0;
        if (roundId <= 0 && !isTarot)
        {
            return null;
        }

        var isGetMedal = false;
        if (item.TryGetProperty("is_get_medal", out var medalFlag))
        {
            // Counts only a JSON true or a positive integer; numeric strings do not count.
            isGetMedal =
                medalFlag.ValueKind == JsonValueKind.True
                || (medalFlag.ValueKind == JsonValueKind.Number
                    && medalFlag.TryGetInt32(out var n)
                    && n > 0);
        }

        DateTime? finishTimeLocal = null;
        // Rounds prefer the date-time text over the unix field, which is the reverse of the season
        // schedule above.
        if (TryReadScheduleDateTime(item, "finish_date_time", out var fin))
        {
            finishTimeLocal = fin;
        }
        else
        {
            var finishUnix = ReadLong(item, "finish_time");
            if (finishUnix > 0)
            {
                finishTimeLocal = DateTimeOffset.FromUnixTimeSeconds(finishUnix).LocalDateTime;
            }
        }

        var avatars = new List<TheaterAvatarInfo>(4);
        if (item.TryGetProperty("avatars", out var avArr) && avArr.ValueKind == JsonValueKind.Array)
        {
            foreach (var avatarEl in avArr.EnumerateArray())
            {
                // At most four avatars per round are kept, and later entries are ignored.
                if (avatars.Count >= 4)
                {
                    break;
                }

                var av = ParseTheaterAvatar(avatarEl);
                if (av is not null)
                {
                    avatars.Add(av);
                }
            }
        }

        var enemies = new List<TheaterEnemyInfo>();
        // The first key that yields at least one enemy wins. A key whose items all fail to parse
        // falls through to the next key.
        foreach (var key in new[] { "enemies", "monsters", "enemy_list", "monster_list" })
        {
            if (item.TryGetProperty(key, out var arr) && arr.ValueKind == JsonValueKind.Array)
            {
                foreach (var e in arr.EnumerateArray())
                {
                    var en = ParseTheaterEnemy(e);
                    if (en is not null)
                    {
                        enemies.Add(en);
                    }
                }

                if (enemies.Count > 0)
                {
                    break;
                }
            }
        }

        var boons = new List<TheaterBoonInfo>();
        if (item.TryGetProperty("buffs", out var buffArr) && buffArr.ValueKind == JsonValueKind.Array)
        {
            foreach (var bEl in buffArr.EnumerateArray())
            {
                var b = ParseTheaterBoon(bEl);
                if (b is not null)
                {
                    boons.Add(b);
                }
            }
        }

        var choiceBoons = new List<TheaterBoonInfo>();
        if (item.TryGetProperty("choice_cards", out var ccArr) && ccArr.ValueKind == JsonValueKind.Array)
        {
            foreach (var cEl in ccArr.EnumerateArray())
            {
                var b = ParseTheaterBoon(cEl);
                if (b is not null)
                {
                    choiceBoons.Add(b);
                }
            }
        }

        return new TheaterRoundInfo(roundId, isGetMedal, isTarot, tarotSerialNo, finishTimeLocal, avatars, enemies, boons, choiceBoons);
    }

    private static TheaterEnemyInfo? ParseTheaterEnemy(JsonElement item)
    {
        if (item.ValueKind == JsonValueKind.String)
        {
            // A bare string entry becomes an enemy with only a name, an empty icon and level 0.
            var label = item.GetString() ?? "";
            if (!string.IsNullOrWhiteSpace(label))
            {
                return new TheaterEnemyInfo(label, "", 0);
            }

            return null;
        }

        if (item.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var name = ReadFirstString(item, "name", "enemy_name", "monster_name", "title");
        var icon = ReadFirstString(item, "icon", "image", "enemy_icon", "monster_icon", "avatar_icon");
        var level = ReadInt(item, "level");
        if (level == 0)
        {
            level = ReadInt(item, "enemy_level");
        }

        // An entry needs a name or an icon to be kept; level alone is not enough.
        if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(icon))
        {
            return null;
        }

        return new TheaterEnemyInfo(name, icon, level);
    }

    private static TheaterBoonInfo? ParseTheaterBoon(JsonElement item)
    {
        if (item.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var name = ReadFirstString(item, "name", "title");
        var icon = ReadFirstString(item, "icon", "image");
        var desc = ReadFirstString(item, "desc", "description");
        var level = ReadInt(item, "level");
        // Only a JSON true counts; numbers and strings are read as false.
        var isEnhanced = item.TryGetProperty("is_enhanced", out var enhancedElement) && enhancedElement.ValueKind == JsonValueKind.True;

        if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(icon))
        {
            return null;
        }

        return new TheaterBoonInfo(name, icon, desc, level, isEnhanced);
    }

    private static TheaterAvatarInfo? ParseTheaterAvatar(JsonElement item)
    {
        if (item.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var id = ReadInt(item, "avatar_id");
        if (id == 0)
        {
            id = ReadInt(item, "id");
        }

        var icon = ReadFirstString(item, "image", "icon", "avatar_icon");
        var level = ReadInt(item, "level");
        var rarity = ReadInt(item, "rarity");
        var type = ReadInt(item, "avatar_type");
        var element = ReadFirstString(item, "element");

        // An avatar is kept when it has either an id or an icon.
        if (id == 0 && string.IsNullOrWhiteSpace(icon))
        {
            return null;
        }

        return new TheaterAvatarInfo(id, icon, level, rarity, type, element);
    }

    private static EnvisagedEchoInfo? ParseEnvisagedEcho(JsonElement item)
    {
        if (item.ValueKind != JsonValueKind.Object)
        {
            return null;
        }

        var avatarObj = default(JsonElement);
        var hasAvatarObj = false;
        // The first nested object found among these keys becomes the fallback source for every
        // field below.
        foreach (var k in new[] { "avatar", "avatar_info", "base", "user_avatar", "detail" })
        {
            if (item.TryGetProperty(k, out var a) && a.ValueKind == JsonValueKind.Object)
            {
                avatarObj = a;
                hasAvatarObj = true;
                break;
            }
        }

        // id
        var avatarId = ReadInt(item, "avatar_id");
        if (avatarId == 0)
        {
            avatarId = ReadInt(item, "id");
        }
        if (avatarId == 0 && hasAvatarObj)
        {
            avatarId = ReadInt(avatarObj, "avatar_id");
            if (avatarId == 0)
            {
                avatarId = ReadInt(avatarObj, "id");
            }
        }

        // name
        var fullName = ReadFirstString(item, "name", "avatar_name", "title");
        if (string.IsNullOrWhiteSpace(fullName) && hasAvatarObj)
        {
            fullName = ReadFirstString(avatarObj, "name", "avatar_name", "title");
        }

        // icon
        var iconUrl = ReadFirstString(item, "icon", "avatar_icon", "image");
        if (string.IsNullOrWhiteSpace(iconUrl) && hasAvatarObj)
        {
            iconUrl = ReadFirstString(avatarObj, "icon", "avatar_icon", "image");
        }

        // rarity
        var rarity = ReadInt(item, "rarity");
        if (rarity == 0 && hasAvatarObj)
        {
            rarity = ReadInt(avatarObj, "rarity");
        }
        // A rarity missing from both levels defaults to 5.
        if (rarity == 0)
        {
            rarity = 5;
        }

        // element
        var element = ReadFirstString(item, "element");
        if (string.IsNullOrWhiteSpace(element) && hasAvatarObj)
        {
            element = ReadFirstString(avatarObj, "element");
        }

        // level / fetter: probe the item first, then the nested avatar object.
        var level = ReadFirstPositiveInt(item, "level", "avatar_level", "cur_level");
        if (level == 0 && hasAvatarObj)
        {
            level = ReadFirstPositiveInt(avatarObj, "level", "avatar_level", "cur_level");
        }

        var fetter = ReadFirstPositiveInt(item, "fetter", "fetter_level", "friendship", "avatar_fetter");
        if (fetter == 0 && hasAvatarObj)
        {
            fetter = ReadFirstPositiveInt(avatarObj, "fetter", "fetter_level", "friendship", "avatar_fetter");
        }

        // State is read from the top-level item only; the nested avatar object feeds it only
        // through level and friendship.
        var (numericStatus, finished, passedEasyState) = ReadEnvisagedEchoState(item, level, fetter);

        // The check comes after the state is computed, and a record with any of id, name or icon
        // is kept.
        if (avatarId == 0 && string.IsNullOrWhiteSpace(fullName) && string.IsNullOrWhiteSpace(iconUrl))
        {
            return null;
        }

        return new EnvisagedEchoInfo(avatarId, fullName, iconUrl, rarity, element,
            numericStatus, finished, passedEasyState,
            level, fetter);
    }

    /// <summary>
    /// Read the first positive integer under any of the supplied keys.
    /// Used by <see cref="ParseEnvisagedEcho"/> to probe both
    /// <c>level</c> and <c>avatar_level</c> naming conventions.
    /// </summary>
    private static int ReadFirstPositiveInt(JsonElement obj, params string[] keys)
    {
        // Non-object input yields 0, and zero or negative values are skipped in favour of later
        // keys.
        if (obj.ValueKind != JsonValueKind.Object) return 0;
        foreach (var key in keys)
        {
            var v = ReadInt(obj, key);
            if (v > 0) return v;
        }
        return 0;
    }

    /// <summary>
    /// Inspect the completion signals in an Envisaged Echoes record:
    /// <list type="bullet">
    ///   <item>Boolean keys: <c>is_finish</c>, <c>is_finished</c>, <c>is_complete</c>,
    ///         <c>is_completed</c>, <c>is_pass</c>, <c>is_passed</c>, <c>is_obtained</c>,
    ///         <c>has_obtained</c>, <c>is_unlock</c>, <c>is_unlocked</c>.</item>
    ///   <item>Status keys <c>status</c>, <c>master_status</c>, <c>echo_status</c>,
    ///         <c>stage_status</c>, <c>state</c>: numbers 1=unlocked, 2=passed, 3+=finished,
    ///         or text classified by <see cref="ClassifyEchoStatusText"/>.</item>
    /// </list>
    /// </summary>
    private static (int NumericStatus, bool Finished, bool PassedEasyState) ReadEnvisagedEchoState(
        JsonElement item, int level, int fetter)
    {
        var finished = ReadBoolFlag(item, "is_finish", "is_finished", "is_complete",
                                     "is_completed", "is_pass", "is_passed", "is_obtained", "has_obtained");
        var passedEasyState = finished
            || ReadBoolFlag(item, "is_unlock", "is_unlocked");

        var numericStatusSeen = 0;
        var statusKnown = false;
        // Numeric / string composite status fields
        foreach (var key in new[] { "status", "master_status", "echo_status", "stage_status", "state" })
        {
            if (!item.TryGetProperty(key, out var el)) continue;

            // numeric
            if (el.ValueKind == JsonValueKind.Number && el.TryGetInt32(out var n))
            {
                numericStatusSeen = n;
                // The first status key present ends the loop, whatever its number. A 0 or negative
                // leaves statusKnown false, so later keys are skipped but the name-based fallback
                // below still runs.
                if (n >= 3) { statusKnown = true; finished = true; passedEasyState = true; break; }
                if (n == 2) { statusKnown = true; passedEasyState = true; break; }
                if (n == 1) { statusKnown = true; }
                break;
            }
            // string
            if (el.ValueKind == JsonValueKind.String)
            {
                var raw = el.GetString()?.Trim() ?? "";
                if (int.TryParse(raw, out var parsedStatus))
                {
                    numericStatusSeen = parsedStatus;
                    if (parsedStatus >= 3) { statusKnown = true; finished = true; passedEasyState = true; break; }
                    if (parsedStatus == 2) { statusKnown = true; passedEasyState = true; break; }
                    if (parsedStatus == 1) { statusKnown = true; }
                    break;
                }
                // Only a non-numeric string that matches no token moves on to the next key.
                var (tokFinished, tokPass, tokNum, tokMatched) = ClassifyEchoStatusText(raw);
                if (tokMatched)
                {
                    statusKnown = true;
                    // The OR keeps true values already set by the boolean flags; text never clears
                    // them.
                    finished |= tokFinished;
                    passedEasyState |= tokPass;
                    numericStatusSeen = Math.Max(numericStatusSeen, tokNum);
                    break;
                }
            }
        }

        // This scans every string property whose name contains "status" or "state", including keys
        // already checked, and does not stop at the first match. Flags accumulate and the numeric
        // status keeps the highest value.
        if (!statusKnown && !finished && !passedEasyState)
        {
            // Fall back to any string property whose name mentions status or state.
            foreach (var prop in item.EnumerateObject())
            {
                if (prop.Value.ValueKind != JsonValueKind.String) continue;
                if (!prop.Name.Contains("status", StringComparison.OrdinalIgnoreCase)
                    && !prop.Name.Contains("state", StringComparison.OrdinalIgnoreCase)) continue;
                var raw = prop.Value.GetString() ?? "";
                var (tokFinished, tokPass, tokNum, tokMatched) = ClassifyEchoStatusText(raw);
                if (tokMatched)
                {
                    statusKnown = true;
                    finished |= tokFinished;
                    passedEasyState |= tokPass;
                    numericStatusSeen = Math.Max(numericStatusSeen, tokNum);
                }
            }
        }

        // Backstop: with no status found, a level-90 character at friendship 8
        // counts as having passed the easy tier.
        if (!statusKnown && !passedEasyState && level >= 90 && fetter >= 8)
        {
            passedEasyState = true;
            if (numericStatusSeen == 0)
            {
                numericStatusSeen = 2;
            }
        }

        return (numericStatusSeen, finished, passedEasyState);
    }

    private static (bool Finished, bool PassedEasyState, int NumericStatus, bool Matched) ClassifyEchoStatusText(string raw)
    {
        // Blank text reports no match, so callers go on to other keys.
        if (string.IsNullOrWhiteSpace(raw)) return (false, false, 0, false);
        // Priority: finished tokens, then locked / not reached, then unlocked.
        if (raw.Contains("Finish", StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Complete", StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Obtain", StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Pass",   StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Done",   StringComparison.OrdinalIgnoreCase))
        {
            return (true, true, 3, true);
        }
        if (raw.Contains("NotReach", StringComparison.OrdinalIgnoreCase)
            || (raw.Contains("UnLock", StringComparison.OrdinalIgnoreCase) && raw.Contains("Not", StringComparison.OrdinalIgnoreCase))
            || raw.StartsWith("Lock", StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Close", StringComparison.OrdinalIgnoreCase))
        {
            return (false, false, 1, true);
        }
        if (raw.Contains("Unlock", StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Open",     StringComparison.OrdinalIgnoreCase)
            || raw.Contains("Available",StringComparison.OrdinalIgnoreCase))
        {
            return (false, true, 2, true);
        }
        return (false, false, 0, false);
    }
}
