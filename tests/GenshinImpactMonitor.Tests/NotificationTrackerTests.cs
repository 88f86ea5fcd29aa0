/*
 * Feeds NotificationTracker a sequence of daily-note snapshots and checks which alerts each call
 * returns. Every alert fires once when its condition is reached and rearms only after the
 * condition lapses. The tracker keeps state per UID between Evaluate calls, so the order of the
 * snapshots matters. Status makes resin estimate to a chosen value by setting the full time 480 s
 * per missing unit ahead, and Only turns on just the alerts a test looks at.
 */
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class NotificationTrackerTests
{
    private const string Uid = "700000001";

    /// <summary>A snapshot whose resin estimates to <paramref name="resin"/> now; nothing else is due.</summary>
    private static DailyNoteStatus Status(int resin, params ExpeditionInfo[] expeditions) => new()
    {
        Uid = Uid,
        CurrentResin = resin,
        ResinFullAtUtc = DateTime.UtcNow.AddSeconds((200 - resin) * 480),
        HomeCoinFullAtUtc = DateTime.UtcNow.AddDays(1),
        Expeditions = expeditions.ToList()
    };

    /// <summary>
    /// Transformer and home coin alerts are always off here; resin, the multiple alert and
    /// expeditions are switched on per call.
    /// </summary>
    private static AppConfig Only(bool resin = false, bool multiple = false, bool expeditions = false) => new()
    {
        NotifyResin = resin,
        NotifyResinMultiple = multiple,
        NotifyExpeditions = expeditions,
        NotifyTransformer = false,
        NotifyHomeCoin = false
    };

    [Fact]
    public void ResinThresholdFiresOnceAndAgainOnlyAfterResinDroppedBelowIt()
    {
        var tracker = new NotificationTracker();
        var config = Only(resin: true);
        // Select is lazy, so Evaluate only runs when Assert.Equal enumerates counts, feeding 179,
        // 181, 195, 120 and 185 in that order. Enumerating counts a second time would repeat the
        // calls.
        var counts = new[] { 179, 181, 195, 120, 185 }.Select(r => tracker.Evaluate(Status(r), config, "Europe").Count);
        // The alert fires on the rise from 179 to 181, stays silent at 195, rearms on the drop to
        // 120, and fires again at 185.
        Assert.Equal([0, 1, 0, 0, 1], counts);

        // A fresh tracker is used so the state built up above cannot suppress this alert.
        var alert = Assert.Single(new NotificationTracker().Evaluate(Status(190), config, "Europe"));
        Assert.Equal((L.AlertResinTitle("Europe"), L.AlertResinBody(190, 200, Uid)), (alert.Title, alert.Message));

        // ResetForUid forgets the alert was sent, so 185 fires again without a drop first.
        tracker.ResetForUid(Uid);
        Assert.Single(tracker.Evaluate(Status(185), config, "Europe"));
    }

    [Fact]
    public void ResinMultipleFiresAtEachHigherMultipleOfTheStep()
    {
        var tracker = new NotificationTracker();
        var config = Only(multiple: true);
        var messages = new[] { 30, 41, 79, 125, 90, 121 }
            .Select(r => string.Join("", tracker.Evaluate(Status(r), config, "Asia").Select(a => a.Message)));
        var reached = (int r) => L.BalloonResinMultipleMsg(r, 200, 40);
        // With a step of 40: 41 reports 40, 79 stays under 80, and 125 jumps straight to 120,
        // skipping 80. After falling to 90, 121 reports 120 again.
        Assert.Equal(["", reached(40), "", reached(120), "", reached(120)], messages);
    }

    [Fact]
    public void ExpeditionsAlertWhenAllFinishedAndAgainAfterNewOnesWereSent()
    {
        var tracker = new NotificationTracker();
        var config = Only(expeditions: true);
        var done = new ExpeditionInfo { IsFinished = true };
        // An expedition counts as finished either by its flag or by a finish time already in the
        // past.
        var byClock = new ExpeditionInfo { FinishAtUtc = DateTime.UtcNow.AddMinutes(-1) };
        var running = new ExpeditionInfo { FinishAtUtc = DateTime.UtcNow.AddHours(3) };

        // One finished expedition and one running expedition give no alert.
        Assert.Empty(tracker.Evaluate(Status(0, done, running), config, "Europe"));
        var alert = Assert.Single(tracker.Evaluate(Status(0, done, byClock), config, "Europe"));
        Assert.Equal((L.AlertExpTitle("Europe"), L.AlertExpBody(2, 2, Uid)), (alert.Title, alert.Message));
        // Repeating the same all-finished snapshot stays silent.
        Assert.Empty(tracker.Evaluate(Status(0, done, byClock), config, "Europe"));
        // A running expedition lapses the condition, which rearms the alert for the next time all
        // expeditions are finished.
        Assert.Empty(tracker.Evaluate(Status(0, running), config, "Europe"));
        Assert.Single(tracker.Evaluate(Status(0, byClock), config, "Europe"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EverySettingGivesItsAlertOnlyWhenEnabled(bool enabled)
    {
        // Every condition holds at once: resin at 200, a finished expedition, the transformer
        // reached and home coin at 2400.
        var status = Status(200, new ExpeditionInfo { IsFinished = true });
        status.TransformerObtained = status.TransformerReached = true;
        status.CurrentHomeCoin = 2400;
        var config = new AppConfig
        {
            NotifyResin = enabled,
            NotifyExpeditions = enabled,
            NotifyTransformer = enabled,
            NotifyHomeCoin = enabled
        };

        var titles = new NotificationTracker().Evaluate(status, config, "America").Select(a => a.Title);

        // Alerts come out in the order resin, expeditions, transformer, home coin.
        Assert.Equal(enabled
            ? [L.AlertResinTitle("America"), L.AlertExpTitle("America"), L.AlertTransTitle("America"), L.AlertHomeCoinTitle("America")]
            : Array.Empty<string>(), titles);
    }
}
