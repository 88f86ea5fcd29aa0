/*
 * Checks rules that live in models and helpers rather than in the network client: the attendance
 * and Katheryne flags of DailyNoteStatus, the language fallback in L, and the resin estimate.
 */
using GenshinImpactMonitor.Infrastructure;
using GenshinImpactMonitor.Models;
using GenshinImpactMonitor.Services;
using Xunit;

namespace GenshinImpactMonitor.Tests;

public class ModelRulesTests
{
    [Fact]
    public void KatheryneVisitCountsUnclaimedAttendanceSlotsTowardsTheTasks()
    {
        var note = new DailyNoteStatus
        {
            TotalTasks = 4,
            FinishedTasks = 2,
            AttendanceProgress = [2000, 2000, 0, 0],
            AttendanceStatuses = ["TaskRewardStatusUnfinished", "TaskRewardStatusUnfinished", "", ""]
        };

        // Two slots at progress 2000 count as completed even though their status is still
        // Unfinished; together with 2 finished tasks they make up the 4.
        Assert.Equal(2, note.CompletedAttendanceSlots);
        Assert.True(note.NeedsKatheryneVisit);
        Assert.True(note.HasUnclaimedEpForKatheryne);

        // Once the extra reward is received, no visit is needed whatever the counts.
        note.ExtraTaskRewardReceived = true;
        Assert.False(note.NeedsKatheryneVisit);
    }

    [Fact]
    public void TakenSlotsCountAsCompletedButNotAsUnclaimed()
    {
        var note = new DailyNoteStatus
        {
            TotalTasks = 4,
            FinishedTasks = 1,
            AttendanceStatuses = ["TaskRewardStatusTaken", "TaskRewardStatusFinished"]
        };

        // Taken and Finished both count as completed, but only Finished counts as unclaimed; 1
        // finished task plus 2 slots falls short of 4.
        Assert.Equal(2, note.CompletedAttendanceSlots);
        Assert.Equal(1, note.UnclaimedAttendanceSlots);
        Assert.False(note.NeedsKatheryneVisit);
    }

    [Fact]
    public void ApplyWithAnUnknownLanguageFallsBackToEnglish()
    {
        try
        {
            L.Apply("ru");
            Assert.Equal("ru", L.CurrentMode);
            L.Apply("xx");
            // An unknown code falls back to System mode, which the test expects to resolve to en
            // with the API code en-us.
            Assert.Equal(("System", "en", "en-us"), (L.CurrentMode, L.CurrentLanguage, L.ApiLangCode));
        }
        finally
        {
            // Restoring English keeps this global language setting from leaking into other tests.
            L.Apply("en");
        }
    }

    [Fact]
    public void ResinEstimateClimbsOneUnitPerEightMinutesAndStopsAtTheCap()
    {
        var now = DateTime.UtcNow;
        // A full time 4795 s away at 480 s per unit leaves 10 units to go, so the estimate is 200
        // − 10 = 190.
        Assert.Equal(190, ResinCalculator.EstimateValue(100, 200, now.AddSeconds(10 * 480 - 5), 480));
        // A full time already past gives the cap.
        Assert.Equal(200, ResinCalculator.EstimateValue(100, 200, now.AddSeconds(-1), 480));
        // A value already above the cap is returned as is, not clamped down.
        Assert.Equal(205, ResinCalculator.EstimateValue(205, 200, now.AddHours(1), 480));
    }
}
