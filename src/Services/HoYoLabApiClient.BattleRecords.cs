/*
 * Reads the role's Battle Chronicle records (account index, Spiral Abyss, Imaginarium Theater and
 * Stygian Onslaught) and turns their JSON into the app's model records. Every record getter goes
 * through FetchRecordAsync. It builds the URL with server and role_id, sends an authorized GET,
 * checks retcode and the data object, then hands that data to a lambda or a static parser. The
 * parsers walk nested arrays with TryGetProperty and ValueKind checks, so a missing or non-array
 * list becomes an empty list instead of failing the whole record. The Spiral Abyss getter runs its
 * two cycle requests at the same time, and the theater getter follows its record with a separate
 * Envisaged Echoes fetch.
 */
using System.Text.Json;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

public sealed partial class HoYoLabApiClient
{
    /// <summary>
    /// GETs one Battle Chronicle record of the role (server and role_id added to
    /// <paramref name="pathAndQuery"/>) and hands its data to <paramref name="parse"/>. Null when
    /// there is no answer, an error retcode or no data object.
    /// </summary>
    private async Task<T?> FetchRecordAsync<T>(string cookie, GameRole role, string pathAndQuery, Func<JsonElement, T?> parse)
        where T : class
    {
        // Every exception is swallowed and reported as null, whether it comes from the request,
        // the JSON parse or the parse callback, because all of them sit inside this try. Callers
        // therefore only ever receive a record or null.
        try
        {
            var cleanCookie = CleanCookie(cookie);
            // pathAndQuery may already carry a query, such as "spiralAbyss?schedule_type=1", and
            // then server and role_id are joined with "&". A bare path such as "index" gets "?".
            // Region and Uid are escaped as query values.
            var separator = pathAndQuery.Contains('?') ? "&" : "?";
            var url = $"{GlobalBattleChronicleBaseUrl}/{pathAndQuery}{separator}server={Uri.EscapeDataString(role.Region)}&role_id={Uri.EscapeDataString(role.Uid)}";
            // SendWithRetryAsync is given a factory rather than a request, so each send builds its
            // own message from the cleaned cookie.
            var content = await SendWithRetryAsync(() => CreateAuthorizedGetRequest(url, cleanCookie, RecordAppVersion), 1);
            // The document is disposed when the method returns, so parse must copy what it needs
            // out of data into the result and must not keep the JsonElement.
            using var doc = JsonDocument.Parse(content);
            if (ReadRetcode(doc.RootElement) != 0 || !TryGetObjectProperty(doc.RootElement, doc.RootElement, "data", out var data))
                return null;
            // parse is reached only after both checks pass, and a null from parse is returned
            // unchanged.
            return parse(data);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>The account's statistics from the role's record index; null when it can't be read.</summary>
    public Task<AccountStats?> GetAccountStatsAsync(string cookie, GameRole role) =>
        FetchRecordAsync(cookie, role, "index", data =>
        {
            // Without a stats object the whole result is null. The role, role_combat and
            // hard_challenge lookups have their return values ignored, so when one is absent its
            // out variable goes to the Read helpers as it stands.
            if (!TryGetObjectProperty(data, data, "stats", out var stats)) return null;
            TryGetObjectProperty(data, data, "role", out var roleInfo);
            TryGetObjectProperty(stats, stats, "role_combat", out var roleCombat);
            TryGetObjectProperty(stats, stats, "hard_challenge", out var hardChallenge);
            var abyss = ReadFirstString(stats, "spiral_abyss");
            // Arguments are positional and must follow the AccountStats constructor order. The
            // oculus and chest counts are all ints, so swapping two lines still compiles but
            // mislabels the values. The timestamp is the local fetch time, not a server value.
            return new AccountStats(
                ReadInt(stats, "active_day_number"),
                ReadInt(stats, "avatar_number"),
                ReadInt(stats, "achievement_number"),
                string.IsNullOrWhiteSpace(abyss) ? "-" : abyss,
                ReadInt(stats, "full_fetter_avatar_num"),
                ReadInt(roleCombat, "max_round_id"),
                ReadInt(hardChallenge, "difficulty"),
                ReadInt(stats, "way_point_number"),
                ReadInt(stats, "domain_number"),
                ReadInt(stats, "anemoculus_number"),
                ReadInt(stats, "geoculus_number"),
                ReadInt(stats, "electroculus_number"),
                ReadInt(stats, "dendroculus_number"),
                ReadInt(stats, "hydroculus_number"),
                ReadInt(stats, "pyroculus_number"),
                ReadInt(stats, "moonoculus_number"),
                ReadInt(stats, "cryoculus_number"),
                ReadInt(stats, "luxurious_chest_number"),
                ReadInt(stats, "precious_chest_number"),
                ReadInt(stats, "exquisite_chest_number"),
                ReadInt(stats, "common_chest_number"),
                ReadInt(stats, "magic_chest_number"),
                DateTime.Now,
                ReadFirstString(roleInfo, "AvatarUrl"));
        });

    /// <summary>
    /// The current (schedule_type 1) and previous (2) Spiral Abyss cycles, fetched together; null
    /// when neither can be read.
    /// </summary>
    public async Task<SpiralAbyssSummary?> GetSpiralAbyssSummaryAsync(string cookie, GameRole role)
    {
        // Both tasks are started before either is awaited, so the two cycle requests run
        // concurrently. FetchRecordAsync catches everything, so WhenAll cannot fault, and .Result
        // below does not block because both tasks have finished.
        var current = FetchRecordAsync(cookie, role, "spiralAbyss?schedule_type=1", ParseSpiralAbyssCycle);
        var previous = FetchRecordAsync(cookie, role, "spiralAbyss?schedule_type=2", ParseSpiralAbyssCycle);
        await Task.WhenAll(current, previous);
        // One readable cycle is enough. For example, if only the current cycle parses, the summary
        // holds (current, null).
        return current.Result == null && previous.Result == null
            ? null
            : new SpiralAbyssSummary(current.Result, previous.Result, DateTime.Now);
    }

    /// <summary>
    /// One cycle: its totals, the most-used characters (all of reveal_rank) and the first of each
    /// other rank, and per floor its chambers, whose battles carry the team and the monsters of
    /// their half (top_half_floor_monster for half 1, bottom_half_floor_monster for half 2).
    /// </summary>
    private static SpiralAbyssCycle? ParseSpiralAbyssCycle(JsonElement data)
    {
        // floors stays empty when the field is missing or not an array, and the cycle is still
        // returned with its totals and ranks.
        var floors = new List<AbyssFloorInfo>();
        if (data.TryGetProperty("floors", out var floorArr) && floorArr.ValueKind == JsonValueKind.Array)
        {
            foreach (var floor in floorArr.EnumerateArray())
            {
                var disorders = new List<string>();
                // Disorder strings are flattened with HtmlToPlainText. Non-string items map to ""
                // and are dropped by the Length filter, together with strings that flatten to
                // nothing.
                if (floor.TryGetProperty("ley_line_disorder", out var ley) && ley.ValueKind == JsonValueKind.Array)
                    disorders.AddRange(ley.EnumerateArray().Select(d => d.ValueKind == JsonValueKind.String ? HtmlToPlainText(d.GetString() ?? "") : "").Where(d => d.Length > 0));

                var chambers = new List<AbyssChamberInfo>();
                if (floor.TryGetProperty("levels", out var levels) && levels.ValueKind == JsonValueKind.Array)
                {
                    // Battles are parsed from the whole level element because both halves' monster
                    // lists live on the level, not on each battle.
                    foreach (var level in levels.EnumerateArray())
                        chambers.Add(new AbyssChamberInfo(ReadInt(level, "index"), ReadInt(level, "star"), ReadInt(level, "max_star"), ParseAbyssBattles(level)));
                }

                floors.Add(new AbyssFloorInfo(ReadInt(floor, "index"), ReadInt(floor, "star"), ReadInt(floor, "max_star"), disorders, chambers));
            }
        }

        // start_time and end_time are Unix seconds. A value of 0 or less becomes DateTime.MinValue
        // rather than converting to the Unix epoch.
        var start = ReadLong(data, "start_time");
        var end = ReadLong(data, "end_time");
        // reveal_rank is kept whole, while each other rank keeps only its first entry.
        // FirstOrDefault gives the default value when a rank list is empty.
        return new SpiralAbyssCycle(
            ReadInt(data, "schedule_id"),
            start > 0 ? DateTimeOffset.FromUnixTimeSeconds(start).LocalDateTime : DateTime.MinValue,
            end > 0 ? DateTimeOffset.FromUnixTimeSeconds(end).LocalDateTime : DateTime.MinValue,
            ReadBoolFlag(data, "is_unlock"),
            ReadFirstString(data, "max_floor"),
            ReadInt(data, "total_star"),
            ReadInt(data, "total_battle_times"),
            ReadInt(data, "total_win_times"),
            floors,
            ReadRankList(data, "reveal_rank"),
            ReadRankList(data, "defeat_rank").FirstOrDefault(),
            ReadRankList(data, "damage_rank").FirstOrDefault(),
            ReadRankList(data, "take_damage_rank").FirstOrDefault(),
            ReadRankList(data, "normal_skill_rank").FirstOrDefault(),
            ReadRankList(data, "energy_skill_rank").FirstOrDefault());
    }

    /// <summary>
    /// Returns an empty list, never null, when battles is missing or not an array.
    /// </summary>
    private static List<AbyssBattleInfo> ParseAbyssBattles(JsonElement level)
    {
        var battles = new List<AbyssBattleInfo>();
        if (!level.TryGetProperty("battles", out var battleArr) || battleArr.ValueKind != JsonValueKind.Array)
            return battles;

        foreach (var battle in battleArr.EnumerateArray())
        {
            // index picks the chamber half. A value of 2 reads bottom_half_floor_monster, and any
            // other value reads top_half_floor_monster.
            var half = ReadInt(battle, "index");
            var timestamp = ReadLong(battle, "timestamp");
            var avatars = new List<AbyssBattleAvatarInfo>();
            if (battle.TryGetProperty("avatars", out var avatarArr) && avatarArr.ValueKind == JsonValueKind.Array)
            {
                foreach (var a in avatarArr.EnumerateArray())
                    avatars.Add(new AbyssBattleAvatarInfo(ReadInt(a, "id"), ReadFirstString(a, "icon"), ReadInt(a, "level"), ReadInt(a, "rarity")));
            }

            var monsters = new List<AbyssMonsterInfo>();
            if (level.TryGetProperty(half == 2 ? "bottom_half_floor_monster" : "top_half_floor_monster", out var monsterArr)
                && monsterArr.ValueKind == JsonValueKind.Array)
            {
                foreach (var m in monsterArr.EnumerateArray())
                    monsters.Add(new AbyssMonsterInfo(ReadFirstString(m, "name"), ReadFirstString(m, "icon"), ReadInt(m, "level")));
            }

            // A timestamp of 0 or less gives a null time instead of the epoch.
            battles.Add(new AbyssBattleInfo(half,
                timestamp > 0 ? DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime : null,
                avatars, monsters));
        }

        return battles;
    }

    /// <summary>
    /// Imaginarium Theater: the current (schedule_type 1) and previous (2) seasons of data.data,
    /// with the role's Envisaged Echoes. Null when the record can't be read or holds no season.
    /// </summary>
    public async Task<RoleCombatSummary?> GetRoleCombatSummaryAsync(string cookie, GameRole role)
    {
        // Seasons for which ParseRoleCombatSeason returns null are dropped before unwrapping. A
        // non-array data.data makes the whole record null.
        var seasons = await FetchRecordAsync(cookie, role, "role_combat?need_detail=true", data =>
        {
            if (!data.TryGetProperty("data", out var list) || list.ValueKind != JsonValueKind.Array) return null;
            return list.EnumerateArray().Select(ParseRoleCombatSeason).Where(s => s != null).Select(s => s!.Value).ToList();
        });
        // The echoes are fetched only once at least one season exists, so an unreadable record
        // costs a single request.
        if (seasons == null || seasons.Count == 0) return null;

        // This call is handed an already cleaned cookie, whereas FetchRecordAsync cleans its own.
        var echoes = await FetchOwnedEnvisagedEchoesAsync(CleanCookie(cookie), role.Uid, role.Region);
        // When no season has a given schedule type, FirstOrDefault yields the default element and
        // its Season is passed on. The ! only suppresses the nullable warning.
        return new RoleCombatSummary(
            seasons.FirstOrDefault(s => s.ScheduleType == 1).Season!,
            seasons.FirstOrDefault(s => s.ScheduleType == 2).Season!,
            DateTime.Now,
            echoes);
    }

    /// <summary>
    /// Level and friendship of the role's characters among <paramref name="avatarIds"/>, by id,
    /// from the character list (POST character/list); empty when it can't be read.
    /// </summary>
    private async Task<Dictionary<int, (int, int)>> FetchOwnedAvatarsStatsAsync(string cleanCookie, string uid, string server, List<int> avatarIds)
    {
        // The dictionary is created before the try, so every exit, including an exception partway
        // through the loop, returns it empty or as filled so far.
        var result = new Dictionary<int, (int, int)>();
        try
        {
            // uid and server are handed to CreateAuthorizedRolePostRequest instead of being added
            // to a query string.
            var url = $"{GlobalBattleChronicleBaseUrl}/character/list";
            var content = await SendWithRetryAsync(() => CreateAuthorizedRolePostRequest(url, cleanCookie, uid, server), 1);
            using var doc = JsonDocument.Parse(content);
            if (ReadRetcode(doc.RootElement) != 0
                || !TryGetObjectProperty(doc.RootElement, doc.RootElement, "data", out var data)
                || !data.TryGetProperty("list", out var list) || list.ValueKind != JsonValueKind.Array)
                return result;

            // Only ids in avatarIds are kept, each as (level, fetter). A repeated id overwrites
            // the earlier entry.
            foreach (var avatar in list.EnumerateArray())
            {
                var id = ReadInt(avatar, "id");
                if (avatarIds.Contains(id)) result[id] = (ReadInt(avatar, "level"), ReadInt(avatar, "fetter"));
            }
        }
        catch
        {
        }

        return result;
    }

    /// <summary>
    /// Stygian Onslaught: the first season of data.data is the current one and the second the
    /// previous, each with its solo ("single") and co-op ("mp") results. Null when the record can't
    /// be read or holds no season.
    /// </summary>
    public Task<HardChallengeSummary?> GetHardChallengeSummaryAsync(string cookie, GameRole role) =>
        FetchRecordAsync(cookie, role, "hard_challenge?need_detail=true", data =>
        {
            // A non-array data.data gives null, and entries that are not objects are skipped
            // before parsing.
            if (!data.TryGetProperty("data", out var list) || list.ValueKind != JsonValueKind.Array) return null;
            var seasons = list.EnumerateArray().Where(s => s.ValueKind == JsonValueKind.Object).Select(ParseHardChallengeSeason).ToList();
            // List order, not schedule_type, decides current and previous. With a single season,
            // ElementAtOrDefault(1) gives the default value. is_unlock is read from the outer
            // data, not from a season.
            return seasons.Count == 0
                ? null
                : new HardChallengeSummary(ReadBoolFlag(data, "is_unlock"), seasons[0], seasons.ElementAtOrDefault(1)!, DateTime.Now);
        });

    private static HardChallengeSeason ParseHardChallengeSeason(JsonElement item)
    {
        // The schedule, single and mp lookups are unchecked, so a missing object reaches the Read
        // helpers and ParseHardChallengeMode as its out value stands.
        TryGetObjectProperty(item, item, "schedule", out var schedule);
        var (start, end) = ReadEventTimeRange(schedule, DateTime.Now);
        TryGetObjectProperty(item, item, "single", out var single);
        TryGetObjectProperty(item, item, "mp", out var multi);
        return new HardChallengeSeason(
            ReadInt(schedule, "schedule_id"),
            ReadFirstString(schedule, "name"),
            start,
            end,
            ReadBoolFlag(schedule, "is_valid"),
            ParseHardChallengeMode(single),
            ParseHardChallengeMode(multi));
    }

    /// <summary>
    /// One mode: its best difficulty, time and medal, and each stage with its team, its two best
    /// characters (type 1 highest DPS, 2 strongest single hit; name, icon and rarity come from the
    /// team) and its boss. has_data false, or a missing mode, gives HasData false.
    /// </summary>
    private static HardChallengeModeData ParseHardChallengeMode(JsonElement mode)
    {
        // best supplies the mode's best difficulty, time and medal icon at the end, and its
        // presence is not checked.
        TryGetObjectProperty(mode, mode, "best", out var best);
        var stages = new List<HardChallengeStageInfo>();
        if (mode.TryGetProperty("challenge", out var challenges) && challenges.ValueKind == JsonValueKind.Array)
        {
            foreach (var stage in challenges.EnumerateArray())
            {
                var team = new List<HardChallengeAvatarInfo>();
                if (stage.TryGetProperty("teams", out var teamArr) && teamArr.ValueKind == JsonValueKind.Array)
                {
                    foreach (var a in teamArr.EnumerateArray())
                    {
                        team.Add(new HardChallengeAvatarInfo(ReadInt(a, "avatar_id"), ReadFirstString(a, "name"),
                            ReadFirstString(a, "element"), ReadFirstString(a, "image", "icon"),
                            ReadInt(a, "level"), ReadInt(a, "rarity"), ReadInt(a, "rank")));
                    }
                }

                var bestAvatars = new List<HardChallengeBestAvatar>();
                if (stage.TryGetProperty("best_avatar", out var bestArr) && bestArr.ValueKind == JsonValueKind.Array)
                {
                    foreach (var b in bestArr.EnumerateArray())
                    {
                        var id = ReadInt(b, "avatar_id");
                        // Name, portrait and rarity come from the matching member of this stage's
                        // team, so team must be built first. An id absent from the team gets "",
                        // "" and rarity 0.
                        var member = team.FirstOrDefault(t => t.AvatarId == id);
                        bestAvatars.Add(new HardChallengeBestAvatar(id, member?.Name ?? "", member?.AvatarIconUrl ?? "",
                            ReadFirstString(b, "side_icon"), member?.Rarity ?? 0, ReadLong(b, "dps"), ReadInt(b, "type")));
                    }
                }

                // monster is read even when absent. Its desc strings are flattened from markup and
                // blanks dropped, as for ley line disorders.
                TryGetObjectProperty(stage, stage, "monster", out var monster);
                var descriptions = new List<string>();
                if (monster.TryGetProperty("desc", out var descArr) && descArr.ValueKind == JsonValueKind.Array)
                    descriptions.AddRange(descArr.EnumerateArray().Select(d => d.ValueKind == JsonValueKind.String ? HtmlToPlainText(d.GetString() ?? "") : "").Where(d => d.Length > 0));

                stages.Add(new HardChallengeStageInfo(ReadFirstString(stage, "name"), ReadInt(stage, "second"), team, bestAvatars,
                    new HardChallengeMonsterInfo(ReadInt(monster, "monster_id"), ReadFirstString(monster, "name"),
                        ReadInt(monster, "level"), ReadFirstString(monster, "icon"), descriptions)));
            }
        }

        // HasData follows has_data alone. Stages are parsed regardless, so the list can be filled
        // even when HasData is false.
        return new HardChallengeModeData(ReadBoolFlag(mode, "has_data"), ReadInt(best, "difficulty"), ReadInt(best, "second"),
            ReadFirstString(best, "icon"), stages);
    }
}
