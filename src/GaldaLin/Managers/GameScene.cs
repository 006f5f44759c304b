using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RenviRa.GaldaLin.Controls;

namespace RenviRa.GaldaLin.Managers
{
    /// <summary>
    /// Canvas that knows every control built with it and sets each one up once the window is up.
    /// </summary>
    public class GameScene : Canvas
    {
        private readonly List<GameControlBase> controls = new List<GameControlBase>();

        public GameScene()
        {
            Loaded += OnLoaded;
        }

        public void Register(GameControlBase control) => controls.Add(control);

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the scene re-enters the tree; controls are set up once.
            Loaded -= OnLoaded;
            foreach (var control in controls)
            {
                control.OnWindowsInit();
            }
            OnWindowsInit();
        }

        /// <summary>
        /// Runs after every registered control is set up, so text members work from here on.
        /// </summary>
        protected virtual void OnWindowsInit()
        {
        }
    }
}
