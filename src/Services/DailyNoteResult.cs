/*
 * Immutable result holding a success flag, a DailyNoteStatus, an error message and an optional
 * retcode.
 */
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services
{
    public sealed record DailyNoteResult(
        bool IsSuccess,
        DailyNoteStatus Status,
        string ErrorMessage,
        int? Retcode);
}
