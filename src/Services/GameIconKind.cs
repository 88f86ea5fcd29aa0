/*
 * Names five game icon kinds, numbered explicitly from zero to four.
 */
namespace GenshinImpactMonitor.Services;

public enum GameIconKind
{
    Resin = 0,
    HomeCoin = 1,
    Commission = 2,
    Boss = 3,
    Transformer = 4
}
