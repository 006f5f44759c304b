using RenviRa.GaldaLin.Managers;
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
        public GameControlBase(GameScene gameScene)
        {
            // The scene calls OnWindowsInit on every control it knows once the window is up.
            gameScene.Register(this);
        }

        public virtual void OnWindowsInit()
        {
        }
    }
}
