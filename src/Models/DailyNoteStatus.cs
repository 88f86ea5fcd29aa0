/*
 * Holds one fetched snapshot of daily notes for a UID: resin, commissions, attendance, home coin,
 * transformer, expeditions, a weekly Temper Thyself track and Archon quests. Most members are
 * plain settable values, and the read-only properties derive reminders from them. The two
 * attendance slot counters feed NeedsKatheryneVisit, which HasUnclaimedEpForKatheryne narrows
 * further. Each derived value is recomputed from the lists on every read.
 */
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Models;

/// <summary>Состояние ежедневных заметок HoYoLab (смолы, экспедиции, задания).</summary>
public sealed class DailyNoteStatus
{
    public string Uid { get; set; } = "";
    public DateTime FetchedAtLocal { get; set; }
    public int CurrentResin { get; set; }
    public int MaxResin { get; set; } = 200;
    public DateTime ResinFullAtUtc { get; set; }
    public int FinishedTasks { get; set; }
    public int TotalTasks { get; set; } = 4;

    public string StoredAttendance { get; set; } = "0";

    public List<int> AttendanceProgress { get; set; } = new();

    public List<string> AttendanceStatuses { get; set; } = new();

    /// <summary>Дополнительная награда за ежедневные задания получена.</summary>
    public bool ExtraTaskRewardReceived { get; set; }

    public bool AttendanceVisible { get; set; }

    public long StoredAttendanceResetSeconds { get; set; }

    public int DailyAttendanceCount { get; set; }
    public int CurrentHomeCoin { get; set; }
    public int MaxHomeCoin { get; set; } = 2400;

    public DateTime HomeCoinFullAtUtc { get; set; }
    public int RemainResinDiscount { get; set; }
    public int MaxResinDiscount { get; set; } = 3;
    public bool HomeCoinObtained { get; set; } = true;

    /// <summary>Параметрический преобразователь получен.</summary>
    public bool TransformerObtained { get; set; }

    /// <summary>Преобразователь снова готов к использованию.</summary>
    public bool TransformerReached { get; set; }

    /// <summary>Момент готовности преобразователя в UTC.</summary>
    public DateTime TransformerReadyAtUtc { get; set; }
    public int CurrentExpeditions { get; set; }
    public int MaxExpeditions { get; set; } = 5;
    public List<ExpeditionInfo> Expeditions { get; set; } = new();

    public bool TemperThyselfVisible { get; set; }

    public int TemperThyselfCurrentWeek { get; set; }
    public int TemperThyselfTotalWeeks { get; set; } = 8;
    public int TemperThyselfWeekDaysCompleted { get; set; }
    public int TemperThyselfWeekDaysRequired { get; set; } = 5;
    public bool TemperThyselfTodayCompleted { get; set; }

    /// <summary>Еженедельная награда доступна для получения.</summary>
    public bool TemperThyselfRewardAvailable { get; set; }

    public bool TemperThyselfCycleCompleted { get; set; }

    public long TemperThyselfRemainingSeconds { get; set; }

    public string TemperThyselfTargetAvatarIconUrl { get; set; } = "";

    public bool ArchonQuestVisible { get; set; }

    public bool ArchonQuestAllMainlineFinished { get; set; }
    public bool ArchonQuestAllInterchapterFinished { get; set; }

    public List<ArchonQuestInfo> ArchonQuests { get; set; } = new();

    /// <summary>
    /// True only while the track is visible and its cycle is unfinished, and then only if a weekly
    /// reward waits, or today is not done and fewer week days are completed than required, e.g. 3
    /// of 5.
    /// </summary>
    public bool NeedsTemperThyselfAttention =>
        TemperThyselfVisible &&
        !TemperThyselfCycleCompleted &&
        (TemperThyselfRewardAvailable ||
         (!TemperThyselfTodayCompleted &&
          TemperThyselfWeekDaysCompleted < TemperThyselfWeekDaysRequired));

    public bool NeedsKatheryneVisit
    {
        get
        {
            // A received extra reward or a non-positive task total means nothing is pending, and
            // with every task finished the visit is due outright.
            if (ExtraTaskRewardReceived || TotalTasks <= 0) return false;
            if (FinishedTasks >= TotalTasks) return true;
            // Otherwise the visit is due if the completed slots, or the finished tasks plus the
            // unclaimed slots, reach the total. Example: total 4, finished 2, statuses Taken,
            // Finished, empty, empty and progress 0, 0, 2000, 0 give 3 completed and 2 unclaimed,
            // so Max(3, 4) = 4 and the result is true.
            return Math.Max(CompletedAttendanceSlots, FinishedTasks + UnclaimedAttendanceSlots) >= TotalTasks;
        }
    }

    public int CompletedAttendanceSlots
    {
        get
        {
            var progress = AttendanceProgress ?? new List<int>();
            var statuses = AttendanceStatuses ?? new List<string>();
            var count = 0;
            // Scans as many slots as the longest of TotalTasks and the two lists. Missing entries
            // count as progress 0 with an empty status, and null lists count as empty.
            var slots = Math.Max(TotalTasks, Math.Max(progress.Count, statuses.Count));
            for (var i = 0; i < slots; i++)
            {
                var p = i < progress.Count ? progress[i] : 0;
                var status = i < statuses.Count ? statuses[i] : "";
                // A slot counts when its reward is taken or finished, or when its progress reaches
                // 2000.
                if (status == "TaskRewardStatusTaken" ||
                    status == "TaskRewardStatusFinished" ||
                    p >= 2000)
                    count++;
            }

            return count;
        }
    }

    public int UnclaimedAttendanceSlots
    {
        get
        {
            var progress = AttendanceProgress ?? new List<int>();
            var statuses = AttendanceStatuses ?? new List<string>();
            var count = 0;
            var slots = Math.Max(TotalTasks, Math.Max(progress.Count, statuses.Count));
            for (var i = 0; i < slots; i++)
            {
                var p = i < progress.Count ? progress[i] : 0;
                var status = i < statuses.Count ? statuses[i] : "";
                // A slot is unclaimed when it is finished, or when its progress is at least 2000
                // without the taken status, so taken slots never count.
                if (status == "TaskRewardStatusFinished" ||
                    (status != "TaskRewardStatusTaken" && p >= 2000))
                    count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Unlike NeedsKatheryneVisit, stays false once finished tasks reach the total, so it holds
    /// only when the attendance slots make the visit due.
    /// </summary>
    public bool HasUnclaimedEpForKatheryne =>
        !ExtraTaskRewardReceived && FinishedTasks < TotalTasks && NeedsKatheryneVisit;
}
