using RenviRa.GaldaLin.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace RenviRa.GaldaLin.Controls
{
    public class GameButtonBase : Grid
    {
        private ScaleTransform pulseTransform;
        private Transform previousTransform = null;
        private Point previousTransformOrigin;
        static GameButtonBase()
        {
        }

        /// <summary>
        /// Passes the button itself as the argument, so one handler can serve many buttons.
        /// </summary>
        public event Action<GameButtonBase> PulseChanged;
        /// <summary>
        /// The setter is private, so only this class can change Pulse.
        /// </summary>
        public bool Pulse { get; private set; }
    }
}
