using System.Text.Json.Serialization;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Models;

/// <summary>Одна глава сюжетных заданий Архонта.</summary>
public sealed record ArchonQuestInfo(
    int Id,
    string ChapterNum,
    string ChapterTitle,
    string Status,
    int ChapterType)
{
    /// <summary>Сюжет доступен (не «закрыт»): статус не NotOpen/Lock.</summary>
    public bool IsOpen =>
        !string.IsNullOrWhiteSpace(Status) &&
        Status.IndexOf("NotOpen", StringComparison.OrdinalIgnoreCase) < 0 &&
        Status.IndexOf("Lock", StringComparison.OrdinalIgnoreCase) < 0;
}
