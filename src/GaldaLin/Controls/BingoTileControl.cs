/*
 * Draws a 70-unit numbered bingo tile: an animated character sprite in a Grid with the number's
 * text centred on top. SetState swaps or restarts a four-frame looping animation for each state.
 * Hovering a tile in the "normal" state plays a one-shot nod that hands back to the idle loop.
 */
using RenviRa.GaldaLin.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviRa.GaldaLin.Controls
{
    public class BingoTileControl : Grid
    {
        public const double TileSize = 70;

        private SpriteAnimationControl sprite;
        private string currentState;
        private readonly int number;
        private TextBlock numberText;
        public BingoTileControl(int number)
        {
            this.number = number;
            InitializeComponent();
            // currentState is still null here, so this takes the rebuild branch and replaces the
            // sprite made in InitializeComponent.
            SetState("normal");
        }

        /// <summary>
        /// These forward to Canvas attached properties, so they only position the tile when its
        /// parent is a Canvas.
        /// </summary>
        public static void SetLeft(UIElement element, double value) => Canvas.SetLeft(element, value);
        public static void SetTop(UIElement element, double value) => Canvas.SetTop(element, value);

        private void InitializeComponent()
        {
            Width = TileSize;
            Height = TileSize;

            sprite = new SpriteAnimationControl("m_char/normal");
            Children.Add(sprite);
            // Hook mouse over
            this.MouseEnter += (s, e) =>
            {
                if (currentState != "normal") return;

                sprite.Stop();

                // Start the nod right away …
                sprite.SetFrame("m_char/nod_0");

                // … and when it reaches its last frame, fall back to idle
                sprite.Play(new List<string> { "nod_1", "nod_2", "nod_3", "nod_4" }, fps: 8,
                            loop: false, onFrameChanged: frame => { if (frame == "nod_4" && currentState == "normal") SetState("normal"); });
            };

            AddNumberText();
        }

        public void SetState(string state)
        {
            // Once a tile is normal, requests to dock it are ignored and the state stays normal.
            if (currentState == "normal" && state == "docked") return;

            // Asking for the same state again restarts the loop from frame_0 on the existing
            // sprite; the nod's last frame uses this to return to idle.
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
                // On a state change the sprite is rebuilt and Children cleared, so the number's text
                // block from AddNumberText is added back on top. The old sprite's loop is stopped
                // first, or its timer would keep running unseen.
                sprite?.Stop();
                sprite = new SpriteAnimationControl($"m_char/{state}");
                sprite.Play(new List<string>
                {
                    $"{state}/frame_0", $"{state}/frame_1", $"{state}/frame_2", $"{state}/frame_3"
                }, fps: 8, loop: true);
                Children.Clear();
                Children.Add(sprite);
                Children.Add(numberText);
            }
            // Set last so the checks above compare against the previous state.
            currentState = state;
        }

        public void AddNumberText()
        {
            var textBlock = new TextBlock
            {
                Text = number.ToString(),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = Brushes.Black,
                FontSize = 14
            };
            Children.Add(textBlock);
            // Only the latest text block is kept here, and it is the one SetState adds back after
            // clearing Children.
            numberText = textBlock;
        }
    }
}
