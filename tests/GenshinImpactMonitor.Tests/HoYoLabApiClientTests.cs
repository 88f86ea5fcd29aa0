/*
 * Runs HoYoLabApiClient against a local LoopbackSite that answers with fixed JSON, with one test
 * per endpoint. Each test checks what the client sends (path, query, POST body and Cookie header)
 * and how it maps each reply into model records. Every test builds the site first and the client
 * second, awaits one client call, and then reads site.Requests. That list of "METHOD path?query"
 * strings shows which calls actually reached the site. Two tests point the base-URL environment
 * variable at a port with no listener to force network failures, and clear it in finally so the
 * redirect does not reach later tests. Replies use the retcode/message/data envelope that Ok
 * builds.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class HoYoLabApiClientTests
{
    /// <summary>
    /// Holds both ltoken_v2 and ltuid_v2; the roles test shows that a cookie lacking ltuid_v2 is
    /// refused before any request goes out.
    /// </summary>
    private const string Cookie = "ltoken_v2=token; ltuid_v2=1234";
    /// <summary>
    /// Uid and Region become the role_id and server parameters, and RegionName "Europe" is the text
    /// embedded in the 10102 hint.
    /// </summary>
    private static readonly GameRole Role = new() { Uid = "700000001", Region = "os_euro", RegionName = "Europe" };

    /// <summary>
    /// Wraps a data object in the success envelope with retcode 0. The double-dollar raw string
    /// makes {{data}} the interpolation, while single braces stay literal JSON.
    /// </summary>
    private static string Ok(string data) => $$"""{"retcode":0,"message":"OK","data":{{data}}}""";

    /// <summary>
    /// Turns a UTC time into Unix seconds, the form in which the abyss and calendar payloads carry
    /// their times as strings.
    /// </summary>
    private static long Unix(DateTime utc) => new DateTimeOffset(utc).ToUnixTimeSeconds();

    [Fact]
    public async Task RolesComeFromTheBindingListOfTheSignedInCookie()
    {
        // Filled inside the handler so the test can compare the raw Cookie header that went out.
        string? cookieSent = null;
        using var site = new LoopbackSite((request, _) =>
        {
            cookieSent = request.Headers["Cookie"];
            // Any other path gets 404. The second role has region os_usa and an empty region_name,
            // and the assertions below expect the client to fill in "America" for it.
            return request.Url.AbsolutePath == "/account/binding/api/getUserGameRolesByCookie"
                ? (200, Ok("""{"list":[{"game_uid":"700000001","region":"os_euro","region_name":"Europe Server","nickname":"Lumine","level":60},{"game_uid":"600000002","region":"os_usa","region_name":"","nickname":"Aether","level":35}]}"""))
                : (404, "");
        });
        using var client = new HoYoLabApiClient();

        var roles = await client.GetRolesByCookieAsync(Cookie);

        Assert.Equal(Cookie, cookieSent);
        Assert.Equal(2, roles.Count);
        Assert.Equal(("700000001", "os_euro", "Europe Server", "Lumine", 60), (roles[0].Uid, roles[0].Region, roles[0].RegionName, roles[0].Nickname, roles[0].Level));
        Assert.Equal("America", roles[1].RegionName);
        // A cookie without an account id is no login, and no request is made for it.
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetRolesByCookieAsync("ltoken_v2=token"));
        Assert.Single(site.Requests);
    }

    [Fact]
    public async Task DailyNoteTurnsSecondsLeftIntoUtcTimesAndFillsEverySection()
    {
        // Json maps each path to a fixed body. Resin and home coin recovery arrive as strings of
        // seconds, the transformer as day/hour parts, and attendance statuses under their reward
        // names.
        using var site = LoopbackSite.Json(new()
        {
            ["/game_record/genshin/api/dailyNote"] = Ok("""
                {"current_resin":120,"max_resin":200,"resin_recovery_time":"3600","finished_task_num":3,"total_task_num":4,
                 "is_extra_task_reward_received":false,"remain_resin_discount_num":2,"resin_discount_num_limit":3,
                 "current_expedition_num":2,"max_expedition_num":5,"current_home_coin":900,"max_home_coin":2400,"home_coin_recovery_time":"7200",
                 "expeditions":[{"avatar_side_icon":"a.png","status":"Ongoing","remained_time":"600"},{"avatar_side_icon":"b.png","status":"Finished","remained_time":"0"}],
                 "transformer":{"obtained":true,"recovery_time":{"Day":1,"Hour":2,"Minute":0,"Second":0,"reached":false}},
                 "daily_task":{"attendance_visible":true,"stored_attendance":"0.50","stored_attendance_refresh_countdown":86400,
                   "attendance_rewards":[{"status":"AttendanceRewardStatusTakenAward","progress":2000},{"status":"AttendanceRewardStatusWaitTaken","progress":2000},{"status":"AttendanceRewardStatusUnfinished","progress":500}]},
                 "archon_quest_progress":{"list":[{"id":7,"status":"StatusOngoing","chapter_num":"Chapter V: Act IV","chapter_title":"Bedtime Story","chapter_type":1}],
                   "is_open_archon_quest":true,"is_finish_all_mainline":false,"is_finish_all_interchapter":true}}
                """)
        });
        using var client = new HoYoLabApiClient();

        // Reading the clock before and after the call lets each derived UTC time be checked as a
        // range, because the client's own clock reading falls somewhere in between.
        var before = DateTime.UtcNow;
        var result = await client.GetDailyNoteAsync(Cookie, Role);
        var after = DateTime.UtcNow;

        Assert.True(result.IsSuccess);
        Assert.Equal(0, result.Retcode);
        var s = result.Status;
        Assert.Equal(("700000001", 120, 200, 3, 4), (s.Uid, s.CurrentResin, s.MaxResin, s.FinishedTasks, s.TotalTasks));
        // A resin_recovery_time of "3600" becomes an instant 3600 s after the call.
        Assert.InRange(s.ResinFullAtUtc, before.AddSeconds(3600), after.AddSeconds(3600));
        Assert.InRange(s.HomeCoinFullAtUtc, before.AddHours(2), after.AddHours(2));
        // The transformer's Day 1 and Hour 2 add up to 26 hours.
        Assert.InRange(s.TransformerReadyAtUtc, before.AddHours(26), after.AddHours(26));
        // HomeCoinObtained is true even though the payload has no flag for it.
        Assert.Equal((true, true, false), (s.HomeCoinObtained, s.TransformerObtained, s.TransformerReached));
        Assert.Equal((2, 3, 2, 5), (s.RemainResinDiscount, s.MaxResinDiscount, s.CurrentExpeditions, s.MaxExpeditions));
        Assert.Equal(2, s.Expeditions.Count);
        Assert.InRange(s.Expeditions[0].FinishAtUtc, before.AddSeconds(600), after.AddSeconds(600));
        Assert.Equal((false, true, "b.png"), (s.Expeditions[0].IsFinished, s.Expeditions[1].IsFinished, s.Expeditions[1].AvatarSideIconUrl));
        // Reward statuses are renamed: TakenAward becomes TaskRewardStatusTaken and WaitTaken
        // becomes TaskRewardStatusFinished, while Unfinished passes through unchanged.
        Assert.Equal(["TaskRewardStatusTaken", "TaskRewardStatusFinished", "AttendanceRewardStatusUnfinished"], s.AttendanceStatuses);
        Assert.Equal([2000, 2000, 500], s.AttendanceProgress);
        // stored_attendance stays the string "0.50", and the refresh countdown becomes a long.
        Assert.Equal((1, "0.50", 86400L, true), (s.DailyAttendanceCount, s.StoredAttendance, s.StoredAttendanceResetSeconds, s.AttendanceVisible));
        // 3 of 4 tasks are finished and the extra reward is not received, so a visit is still due;
        // ModelRulesTests pins down the rule behind this flag.
        Assert.True(s.NeedsKatheryneVisit);
        Assert.True(s.ArchonQuestVisible && s.ArchonQuestAllInterchapterFinished && !s.ArchonQuestAllMainlineFinished);
        Assert.Equal(new ArchonQuestInfo(7, "Chapter V: Act IV", "Bedtime Story", "StatusOngoing", 1), Assert.Single(s.ArchonQuests));
        // One GET carrying server and role_id in the query is the whole exchange.
        Assert.Equal("GET /game_record/genshin/api/dailyNote?server=os_euro&role_id=700000001", Assert.Single(site.Requests));
    }

    /// <summary>
    /// Each known retcode maps to its own hint. A code without one, such as -1, falls back to a
    /// generic message built from the code and the server's message.
    /// </summary>
    [Theory]
    [InlineData(1034)]
    [InlineData(-100)]
    [InlineData(10102)]
    [InlineData(-1)]
    public async Task AnErrorRetcodeFailsWithItsCodeAndHint(int retcode)
    {
        using var site = LoopbackSite.Json(new()
        {
            ["/game_record/genshin/api/dailyNote"] = $$"""{"retcode":{{retcode}},"message":"Something went wrong","data":null}"""
        });
        using var client = new HoYoLabApiClient();

        var result = await client.GetDailyNoteAsync(Cookie, Role);

        Assert.False(result.IsSuccess);
        Assert.Equal(retcode, result.Retcode);
        // The 10102 hint uses the role's RegionName, so it reads "Europe" rather than the os_euro
        // code.
        Assert.Equal(retcode switch
        {
            1034 => L.ApiCaptchaHint,
            -100 => L.ApiCookieExpiredHint,
            10102 => L.ApiDailyNoteDisabledHint("Europe"),
            _ => L.ApiErrorCode(retcode, "Something went wrong")
        }, result.ErrorMessage);
    }

    [Fact]
    public async Task ARefusedConnectionFailsWithoutRetcode()
    {
        // FreePort gives a port with no listener, so the client's request is refused at connect
        // time.
        Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, $"http://127.0.0.1:{LoopbackSite.FreePort()}");
        try
        {
            using var client = new HoYoLabApiClient();

            var result = await client.GetDailyNoteAsync(Cookie, Role);

            Assert.False(result.IsSuccess);
            // With no reply there is no retcode, which is what separates network failures from API
            // errors.
            Assert.Null(result.Retcode);
            // NetworkError with an empty detail yields only the fixed prefix, so the varying
            // exception text is left out of the comparison.
            Assert.StartsWith(L.NetworkError(""), result.ErrorMessage);
            // Account stats report the same failure as null rather than as a result object.
            Assert.Null(await client.GetAccountStatsAsync(Cookie, Role));
        }
        finally
        {
            // Clearing the variable in finally keeps the dead address away from tests that run
            // afterwards.
            Environment.SetEnvironmentVariable(HoYoLabBaseUrlHandler.VariableName, null);
        }
    }

    [Fact]
    public async Task AccountStatsComeFromTheRecordIndex()
    {
        using var site = LoopbackSite.Json(new()
        {
            ["/game_record/genshin/api/index"] = Ok("""
                {"role":{"AvatarUrl":"avatar.png","nickname":"Lumine","level":60},
                 "stats":{"active_day_number":800,"avatar_number":90,"achievement_number":1200,"spiral_abyss":"12-3","full_fetter_avatar_num":20,
                   "way_point_number":400,"domain_number":60,"anemoculus_number":66,"moonoculus_number":10,"cryoculus_number":5,
                   "luxurious_chest_number":200,"magic_chest_number":50,"role_combat":{"is_unlock":true,"max_round_id":10},"hard_challenge":{"is_unlock":true,"difficulty":5}}}
                """)
        });
        using var client = new HoYoLabApiClient();

        var stats = await client.GetAccountStatsAsync(Cookie, Role);

        Assert.NotNull(stats);
        Assert.Equal((800, 90, 1200, "12-3", 20), (stats.ActiveDays, stats.Characters, stats.Achievements, stats.SpiralAbyss, stats.MaxFriendshipCharacters));
        // RoleCombatRound and HardChallengeDifficulty come from the nested
        // role_combat.max_round_id and hard_challenge.difficulty.
        Assert.Equal((10, 5, 400, 60), (stats.RoleCombatRound, stats.HardChallengeDifficulty, stats.Waypoints, stats.Domains));
        // TotalChests sums the chest counts in the payload: 200 luxurious plus 50 magic gives 250.
        Assert.Equal((66, 10, 5, 250), (stats.Anemoculi, stats.Moonoculi, stats.Cryoculi, stats.TotalChests));
        // The avatar comes from role.AvatarUrl, the one PascalCase key in the payload.
        Assert.Equal("avatar.png", stats.AvatarUrl);
        Assert.Equal("GET /game_record/genshin/api/index?server=os_euro&role_id=700000001", Assert.Single(site.Requests));
    }

    [Fact]
    public async Task SpiralAbyssReadsTheCurrentAndPreviousCycles()
    {
        // Starting three days ago keeps the current cycle running; end_time is the start plus 14
        // days of seconds.
        var start = Unix(DateTime.UtcNow.AddDays(-3));
        // The handler tells the two calls apart by schedule_type=1 in the query. That call gets
        // cycle 81, and any other gets the empty cycle 80 with zero times.
        using var site = new LoopbackSite((request, _) => request.Url.Query.Contains("schedule_type=1")
            ? (200, Ok($$"""
                {"schedule_id":81,"start_time":"{{start}}","end_time":"{{start + 86400 * 14}}","is_unlock":true,"max_floor":"12-3","total_star":36,
                 "total_battle_times":14,"total_win_times":12,"reveal_rank":[{"avatar_id":1,"avatar_icon":"r1.png","value":8,"rarity":5},{"avatar_id":2,"avatar_icon":"r2.png","value":6,"rarity":4}],
                 "damage_rank":[{"avatar_id":1,"avatar_icon":"r1.png","value":"987654","rarity":5}],
                 "floors":[{"index":12,"star":9,"max_star":9,"ley_line_disorder":["Shields are <color=#f29e38ff>stronger</color>"],
                   "levels":[{"index":1,"star":3,"max_star":3,"top_half_floor_monster":[{"name":"Wolf","icon":"w.png","level":100}],
                     "battles":[{"index":1,"timestamp":"{{start + 60}}","avatars":[{"id":1,"icon":"a1.png","level":90,"rarity":5}]}]}]}]}
                """))
            : (200, Ok("""{"schedule_id":80,"start_time":"0","end_time":"0","max_floor":"-","floors":[]}""")));
        using var client = new HoYoLabApiClient();

        var abyss = await client.GetSpiralAbyssSummaryAsync(Cookie, Role);

        Assert.NotNull(abyss);
        var current = abyss.Current!;
        Assert.Equal((81, "12-3", 36, 14, 12), (current.ScheduleId, current.MaxFloor, current.TotalStars, current.TotalBattles, current.TotalWins));
        // The Unix start seconds are exposed as local time.
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(start).LocalDateTime, current.StartLocal);
        Assert.Equal([8, 6], current.RevealRank!.Select(r => r.Value));
        // The damage value arrives as the string "987654" and is parsed to a number, while the
        // reveal values are already numbers.
        Assert.Equal(987654, current.DamageRank!.Value);
        // defeat_rank is absent from the payload, so DefeatRank stays null.
        Assert.Null(current.DefeatRank);
        var floor = Assert.Single(current.Floors);
        // The color markup around "stronger" is stripped from the disorder text.
        Assert.Equal(["Shields are stronger"], floor.LeyLineDisorders);
        var battle = Assert.Single(Assert.Single(floor.Chambers!).Battles);
        Assert.Equal((1, "a1.png", 90), (battle.Avatars[0].AvatarId, battle.Avatars[0].AvatarIconUrl, battle.Avatars[0].Level));
        // The chamber's top_half_floor_monster entries appear as the battle's monsters.
        Assert.Equal("Wolf", Assert.Single(battle.Monsters).Name);
        Assert.Equal(80, abyss.Previous!.ScheduleId);
    }

    [Fact]
    public async Task TheaterReadsBothSeasonsAndLevelsEchoesFromTheCharacterList()
    {
        // Routes by path. The character list answers only when the body names this role_id and
        // server; otherwise it falls through to 404.
        using var site = new LoopbackSite((request, body) => request.Url.AbsolutePath switch
        {
            "/game_record/genshin/api/role_combat" => (200, Ok("""
                {"is_unlock":true,"data":[
                  {"schedule":{"schedule_id":9,"schedule_type":1,"start_date_time":{"year":2030,"month":1,"day":1,"hour":4,"minute":0,"second":0}},"has_data":true,
                   "stat":{"difficulty_id":4,"max_round_id":10,"medal_num":7},
                   "detail":{"rounds_data":[{"round_id":1,"is_get_medal":true}],"fight_statisic":{"total_use_time":"20:34","shortest_avatar_list":[{"avatar_id":1,"avatar_icon":"f.png","value":"27s","rarity":5}]}}},
                  {"schedule":{"schedule_id":8,"schedule_type":2},"has_data":false}]}
                """)),
            "/game_record/genshin/api/char_master" => (200, Ok("""{"list":[{"avatar_id":10000089,"name":"Furina","icon":"fu.png","rarity":5,"is_unlock":false}]}""")),
            "/game_record/genshin/api/character/list" when body.Contains("\"role_id\":\"700000001\"") && body.Contains("\"server\":\"os_euro\"")
                => (200, Ok("""{"list":[{"id":10000089,"level":90,"fetter":10},{"id":10000002,"level":80,"fetter":6}]}""")),
            _ => (404, "")
        });
        using var client = new HoYoLabApiClient();

        var theater = await client.GetRoleCombatSummaryAsync(Cookie, Role);

        Assert.NotNull(theater);
        Assert.Equal((9, 10, 4), (theater.Current.ScheduleId, theater.Current.MaxRoundId, theater.Current.DifficultyId));
        // The start_date_time parts are taken unchanged as a local DateTime, unlike the Unix times
        // the other endpoints use.
        Assert.Equal(new DateTime(2030, 1, 1, 4, 0, 0), theater.Current.StartLocal);
        // total_use_time "20:34" reads as minutes and seconds, so 20 × 60 + 34 = 1234. The
        // shortest-act value "27s" becomes 27.
        Assert.Equal((1234, 27), (theater.Current.TotalUseTimeSeconds, theater.Current.FastestActRank.Value));
        // The previous season is kept even though its has_data is false.
        Assert.Equal(8, theater.Previous.ScheduleId);
        var echo = Assert.Single(theater.EnvisagedEchoes!);
        // char_master reports Furina as locked, but the character list has id 10000089 at level 90
        // and fetter 10, so the echo shows as unlocked with those stats. Id 10000002 has no
        // char_master entry and yields no echo.
        Assert.Equal((10000089, 90, 10, true), (echo.AvatarId, echo.Level, echo.Fetter, echo.IsUnlocked));
        // The character list is fetched by POST, with its parameters carried in the JSON body.
        Assert.Contains("POST /game_record/genshin/api/character/list", site.Requests);
    }

    [Fact]
    public async Task StygianOnslaughtReadsSoloStagesAndThePreviousSeason()
    {
        using var site = LoopbackSite.Json(new()
        {
            ["/game_record/genshin/api/hard_challenge"] = Ok("""
                {"is_unlock":true,"data":[
                  {"schedule":{"schedule_id":"3","name":"Season A","start_time":"1893456000","end_time":"1894665600","is_valid":true},
                   "single":{"has_data":true,"best":{"difficulty":5,"second":95,"icon":"medal.png"},
                     "challenge":[{"name":"Stage 1","second":30,
                       "teams":[{"avatar_id":1,"name":"Furina","element":"Hydro","image":"f.png","level":90,"rarity":5,"rank":2}],
                       "best_avatar":[{"avatar_id":1,"side_icon":"fs.png","dps":"123456","type":1}],
                       "monster":{"monster_id":7,"name":"Boss","level":100,"icon":"b.png","desc":["<color=#FFD780FF>Shielded</color>"]}}]},
                   "mp":{"has_data":false}},
                  {"schedule":{"schedule_id":"2","name":"Season B"},"single":{"has_data":false},"mp":{"has_data":false}}]}
                """)
        });
        using var client = new HoYoLabApiClient();

        var onslaught = await client.GetHardChallengeSummaryAsync(Cookie, Role);

        Assert.NotNull(onslaught);
        Assert.True(onslaught.IsUnlocked);
        var season = onslaught.Current;
        // schedule_id arrives as the string "3" and is read as an int.
        Assert.Equal((3, "Season A", true), (season.ScheduleId, season.Name, season.IsValid));
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1893456000).LocalDateTime, season.StartLocal);
        // best supplies the difficulty, clear time and medal icon of the solo run.
        Assert.Equal((true, 5, 95, "medal.png"), (season.Single.HasData, season.Single.Difficulty, season.Single.BestSecond, season.Single.MedalIconUrl));
        Assert.False(season.Multiplayer.HasData);
        var stage = Assert.Single(season.Single.Challenges);
        Assert.Equal(("Stage 1", 30, 2), (stage.Name, stage.Second, stage.Team[0].Rank));
        // The best avatar's name and image come from the team entry with the same avatar_id, and
        // its side icon from best_avatar. The dps string "123456" is parsed to a number.
        Assert.Equal(new HardChallengeBestAvatar(1, "Furina", "f.png", "fs.png", 5, 123456, 1), Assert.Single(stage.BestAvatars));
        // The color tags around "Shielded" are stripped from the monster description.
        Assert.Equal(("Boss", 100, "Shielded"), (stage.Monster.Name, stage.Monster.Level, stage.Monster.Descriptions[0]));
        // The second season fills Previous even though it has no data.
        Assert.Equal((2, "Season B"), (onslaught.Previous.ScheduleId, onslaught.Previous.Name));
    }

    [Fact]
    public async Task EventCalendarKeepsRunningAndUpcomingItemsAndLinksTheirArticles()
    {
        // One clock reading anchors every timestamp, so the split into ended, running and upcoming
        // stays fixed.
        var now = DateTime.UtcNow;
        string? calendarBody = null;
        using var site = new LoopbackSite((request, body) =>
        {
            switch (request.Url.AbsolutePath)
            {
                case "/game_record/genshin/api/act_calendar":
                    // Kept to prove the calendar is fetched with a body that names the role.
                    calendarBody = body;
                    return (200, Ok($$"""
                        {"avatar_card_pool_list":[
                           {"pool_id":1,"pool_name":"Ballad in Goblets","version_name":"5.0","pool_status":1,"start_timestamp":"{{Unix(now.AddDays(-2))}}","end_timestamp":"{{Unix(now.AddDays(5))}}",
                            "avatars":[{"id":10000022,"name":"Venti","icon":"v.png","element":"Anemo","rarity":5},{"id":10000023,"name":"Xiangling","icon":"x.png","element":"Pyro","rarity":4}]},
                           {"pool_id":2,"pool_name":"Old Wish","pool_status":1,"start_timestamp":"{{Unix(now.AddDays(-30))}}","end_timestamp":"{{Unix(now.AddDays(-1))}}","avatars":[]}],
                         "weapon_card_pool_list":[{"pool_id":3,"pool_name":"Epitome Invocation","pool_status":2,"start_timestamp":"{{Unix(now.AddDays(6))}}","end_timestamp":"{{Unix(now.AddDays(26))}}",
                            "weapon":[{"id":11509,"name":"Mistsplitter Reforged","icon":"m.png","rarity":5}]}],
                         "mixed_card_pool_list":[],
                         "act_list":[{"id":5,"name":"Fungus Frenzy","status":1,"start_timestamp":"0","end_timestamp":"0",
                            "desc":"〓Event Duration〓<br/>2030/01/01 10:00 – 2030/01/20 03:59<br/>〓Event Details〓<br/>See <a href=\"https://www.hoyolab.com/article/888\">here</a>",
                            "double_detail":{"total":3,"left":2},"reward_list":[{"item_id":201,"name":"Primogem","icon":"p.png","num":420,"rarity":"5"}]}]}
                        """));
                // The news list supplies a banner's article: the post subject quotes the pool
                // name.
                case "/community/post/wapi/getNewsList":
                    return (200, Ok("""{"list":[{"post":{"post_id":"777","game_id":2,"official_type":1,"subject":"Event Wish \"Ballad in Goblets\": Boosted Drop Rate for Venti"}}]}"""));
                default:
                    return (404, "");
            }
        });
        using var client = new HoYoLabApiClient();

        var calendar = await client.GetEventCalendarSummaryAsync(Cookie, Role, false);

        Assert.NotNull(calendar);
        Assert.Equal("""{"role_id":"700000001","server":"os_euro"}""", calendarBody);
        // Old Wish ended a day ago and is dropped. The running character pool and the weapon pool
        // starting in six days remain, in that order.
        Assert.Equal(["Ballad in Goblets", "Epitome Invocation"], calendar.Banners.Select(b => b.Name));
        var character = calendar.Banners[0];
        // The character banner links to the article of post 777, whose subject contains "Ballad in
        // Goblets".
        Assert.Equal((BannerPoolKind.Character, false, "https://www.hoyolab.com/article/777"), (character.Kind, character.IsUpcoming, character.TargetUrl));
        Assert.Equal(["Venti", "Xiangling"], character.Items.Select(i => i.Name));
        // A start six days ahead marks the weapon banner as upcoming.
        Assert.Equal((BannerPoolKind.Weapon, true), (calendar.Banners[1].Kind, calendar.Banners[1].IsUpcoming));
        var ev = Assert.Single(calendar.Events);
        // Both timestamps are "0", so the dates are read from the 〓Event Duration〓 line of the
        // description. 2030 lies ahead, so the event counts as upcoming.
        Assert.Equal((new DateTime(2030, 1, 1, 10, 0, 0), new DateTime(2030, 1, 20, 3, 59, 0), true), (ev.StartLocal, ev.EndLocal, ev.IsUpcoming));
        // double_detail with 2 left of 3 feeds the progress text, and the link is the href inside
        // the description.
        Assert.Equal((L.EventsDoubleDropsLeft(2, 3), "https://www.hoyolab.com/article/888"), (ev.ExtraProgressText, ev.TargetUrl));
        // The reward rarity arrives as the string "5" and becomes the number 5.
        Assert.Equal(new EventRewardInfo(201, "Primogem", "p.png", 420, 5), Assert.Single(ev.Rewards));
        // The <br/> tags become newlines in the stored description.
        Assert.StartsWith("〓Event Duration〓\n2030/01/01 10:00", ev.Description);
    }
}
