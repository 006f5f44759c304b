using RenviRa.GaldaLin.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace RenviRa.GaldaLin.Controls
{
    /// <summary>
    /// Derives from Grid, so child controls use Grid layout.
    /// </summary>
    public class GameControlBase : Grid
    {
        static GameControlBase()
        {
        }
    }
}
