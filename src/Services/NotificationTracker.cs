using GenshinImpactMonitor.Infrastructure;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

/// <summary>One resource alert due now: the notification's title and message.</summary>
public sealed record ResourceAlert(string Title, string Message);

/// <summary>
/// Decides which resource alerts are due. Each alert fires once when its condition starts and
/// again only after the condition has cleared: resin spent below NotifyThreshold, a new
/// expedition sent, the transformer used, realm currency spent. A disabled setting never fires
/// and leaves its state untouched. The state belongs to one UID; another UID starts afresh.
/// </summary>
public sealed class NotificationTracker
{
    private string _uid = "";
    private bool _resinNotified;
    private bool _expeditionsNotified;
    private bool _transformerNotified;
    private bool _homeCoinNotified;

    /// <summary>The last resin multiple seen (resin / ResinMultipleStep, rounded down).</summary>
    private int _resinMultipleLevel;

    /// <summary>Forgets what was already notified; called when the account or character changes.</summary>
    public void ResetForUid(string uid)
    {
        _uid = uid;
        _resinNotified = _expeditionsNotified = _transformerNotified = _homeCoinNotified = false;
        _resinMultipleLevel = 0;
    }

    /// <summary>
    /// The alerts due for <paramref name="status"/>, with resin and realm currency estimated at the
    /// current time and expeditions and the transformer judged by the clock, as the tray does.
    /// Resin multiples fire each time resin reaches a multiple of ResinMultipleStep higher than the
    /// last one seen; spending resin lowers the last one seen. Realm currency fires at
    /// HomeCoinThreshold or when full, whichever comes first.
    /// </summary>
    public List<ResourceAlert> Evaluate(DailyNoteStatus status, AppConfig config, string regionName)
    {
        if (status.Uid != _uid) ResetForUid(status.Uid);
        var alerts = new List<ResourceAlert>();
        var nowUtc = DateTime.UtcNow;

        var resin = ResinCalculator.EstimateValue(status.CurrentResin, status.MaxResin, status.ResinFullAtUtc, 8 * 60);
        if (config.NotifyResin && Starts(ref _resinNotified, resin >= config.NotifyThreshold))
            alerts.Add(new ResourceAlert(L.AlertResinTitle(regionName), L.AlertResinBody(resin, status.MaxResin, status.Uid)));

        if (config.NotifyResinMultiple && config.ResinMultipleStep > 0)
        {
            var level = resin / config.ResinMultipleStep;
            if (level > _resinMultipleLevel)
                alerts.Add(new ResourceAlert(
                    L.BalloonResinMultipleTitle(regionName),
                    L.BalloonResinMultipleMsg(level * config.ResinMultipleStep, status.MaxResin, config.ResinMultipleStep)));
            _resinMultipleLevel = level;
        }

        var expeditions = status.Expeditions ?? new List<ExpeditionInfo>();
        var finished = expeditions.Count(e => e.IsFinished || nowUtc >= e.FinishAtUtc);
        if (config.NotifyExpeditions && Starts(ref _expeditionsNotified, expeditions.Count > 0 && finished == expeditions.Count))
            alerts.Add(new ResourceAlert(L.AlertExpTitle(regionName), L.AlertExpBody(finished, expeditions.Count, status.Uid)));

        var transformerReady = status.TransformerObtained && (status.TransformerReached || nowUtc >= status.TransformerReadyAtUtc);
        if (config.NotifyTransformer && Starts(ref _transformerNotified, transformerReady))
            alerts.Add(new ResourceAlert(L.AlertTransTitle(regionName), L.AlertTransBodyWithUid(status.Uid)));

        var coin = ResinCalculator.EstimateValue(status.CurrentHomeCoin, status.MaxHomeCoin, status.HomeCoinFullAtUtc, 120);
        var coinFull = coin >= status.MaxHomeCoin;
        if (config.NotifyHomeCoin && Starts(ref _homeCoinNotified, status.HomeCoinObtained && (coinFull || coin >= config.HomeCoinThreshold)))
            alerts.Add(coinFull
                ? new ResourceAlert(L.AlertHomeCoinTitle(regionName), L.AlertHomeCoinBody(status.MaxHomeCoin, status.Uid))
                : new ResourceAlert(L.AlertHomeCoinThresholdTitle(regionName), L.AlertHomeCoinThresholdBody(coin, status.MaxHomeCoin, status.Uid)));

        return alerts;
    }

    /// <summary>
    /// True when <paramref name="condition"/> holds and was not yet notified; a cleared condition
    /// re-arms the alert.
    /// </summary>
    private static bool Starts(ref bool notified, bool condition)
    {
        var starts = condition && !notified;
        notified = condition;
        return starts;
    }
}
