/*
 * Carries one expedition's finished flag, its UTC finish time and its side icon URL, with no
 * logic.
 */
namespace GenshinImpactMonitor.Models;

/// <summary>Одна экспедиция из ежедневных заметок.</summary>
public sealed class ExpeditionInfo
{
    public bool IsFinished { get; set; }
    public DateTime FinishAtUtc { get; set; }
    public string AvatarSideIconUrl { get; set; } = "";
}
