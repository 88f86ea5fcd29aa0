/*
 * Names three banner pool kinds with explicit values zero through two.
 */
namespace GenshinImpactMonitor.Services;

public enum BannerPoolKind
{
    Character = 0,
    Weapon = 1,
    Chronicled = 2
}
