/*
 * A Grid-based button that can pulse. SetPulse ignores repeated values, stores the flag, runs
 * OnPulseChanged to start or stop an endless scale animation, then raises PulseChanged. While the
 * button pulses, its own RenderTransform and origin are kept in fields and put back when the pulse
 * ends. Changes to IsEnabled go to an overridable hook.
 */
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

        public GameButtonBase()
        {
            IsEnabledChanged += (sender, e) => OnEnabledChanged((bool)e.NewValue);
        }

        public event Action<GameButtonBase> PulseChanged;
        public bool Pulse { get; private set; }

        public void SetPulse(bool pulse)
        {
            // Returning early on a repeated value stops a second SetPulse(true) from saving the
            // pulse transform over the button's own transform, and listeners only hear about real
            // changes.
            if (Pulse == pulse)
            {
                return;
            }
            Pulse = pulse;
            OnPulseChanged(pulse);
            PulseChanged?.Invoke(this);
        }

        /// <summary>
        /// Grows and shrinks the button about its centre while the pulse is on; the button's own
        /// transform is kept and put back when it stops.
        /// </summary>
        public virtual void OnPulseChanged(bool pulse)
        {
            if (pulse)
            {
                previousTransform = RenderTransform;
                previousTransformOrigin = RenderTransformOrigin;
                pulseTransform = new ScaleTransform();
                // The scale goes from 1 to 1.08 in 500 ms and then reverses, so each
                // grow-and-shrink cycle takes one second.
                var scale = new DoubleAnimation(1, 1.08, TimeSpan.FromMilliseconds(500))
                {
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                };
                RenderTransformOrigin = new Point(0.5, 0.5);
                RenderTransform = pulseTransform;
                pulseTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scale);
                pulseTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scale);
            }
            else if (pulseTransform != null)
            {
                // Passing null clears both axis animations before the transform is dropped.
                pulseTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                pulseTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                pulseTransform = null;
                RenderTransform = previousTransform;
                RenderTransformOrigin = previousTransformOrigin;
            }
        }

        public virtual void OnEnabledChanged(bool enabled)
        {
        }
    }
}
