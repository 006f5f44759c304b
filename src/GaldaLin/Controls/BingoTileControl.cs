using RenviRa.GaldaLin.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviRa.GaldaLin.Controls
{
    public class BingoTileControl : Grid
    {
        private SpriteAnimationControl sprite;
        private string currentState;
        public BingoTileControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Width = 70;
            Height = 70;

            sprite = new SpriteAnimationControl("m_char/normal")
            {

            };
            Children.Add(sprite);
            // Hook mouse over
            this.MouseEnter += (s, e) =>
            {
                if (currentState != "normal") return;

                sprite.Stop();

                // Start the nod right away …
                sprite.SetFrame("m_char/nod_0");

                // … and when it finishes, fall back to idle
                sprite.Play(new List<string> { "nod_1", "nod_2", "nod_3", "nod_4" }, fps: 8,
                            loop: false, onCompleted: _ => SetState("normal"));
            };

            AddOptionsViewer();
        }

        public void SetState(string state)
        {
            // A docked request is ignored while the tile is in the normal state.
            if (currentState == "normal" && state == "docked") return;

            // Requesting the current state again restarts its four-frame loop at 8 fps, half a
            // second per cycle.
            if (currentState == state)
            {
                sprite?.Stop();
                sprite.Play(new List<string>
                {
                    $"{state}/frame_0", $"{state}/frame_1", $"{state}/frame_2", $"{state}/frame_3"
                }, fps: 8, loop: true);
            }
            else
            {
                // On a state change the sprite is rebuilt and Children cleared, which also removes
                // the text block added by AddOptionsViewer.
                sprite = new SpriteAnimationControl($"m_char/{state}")
                {

                };
                sprite.Play(new List<string>
                {
                    $"{state}/frame_0", $"{state}/frame_1", $"{state}/frame_2", $"{state}/frame_3"
                }, fps: 8, loop: true);
                Children.Clear();
                Children.Add(sprite);
            }
            // Recorded last, so the comparisons above still see the previous state.
            currentState = state;
        }

        public void AddOptionsViewer()
        {
            var textBlock = new TextBlock
            {
                Foreground = Brushes.Black,
                FontSize = 14
            };
            Children.Add(textBlock);
        }
    }
}
