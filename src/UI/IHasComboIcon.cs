using System.Drawing;

namespace GenshinImpactMonitor.UI;

/// <summary>Пункт выпадающего списка с иконкой, которая рисуется слева от текста.</summary>
internal interface IHasComboIcon
{
    /// <summary>
    /// Nullable, so code drawing the list must allow for items without an icon.
    /// </summary>
    Image? Icon { get; }
}
