/*
 * Draws a board of up to nine earlier results as centred text rows over a background sprite. The
 * constructor places the board at DefaultX and DefaultY, then builds the background and the nine
 * empty rows. SetResults later fills those rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RenviRa.GaldaLin.Controls
{
    public class LastResultControls : Canvas
    {
        public const double WidthSize = 185;
        public const double HeightSize = 208;
        public const double DefaultX = 0;
        public const double DefaultY = 482;

        private readonly List<TextBlock> resultTexts = new List<TextBlock>();

        public LastResultControls()
        {
            this.Width = WidthSize;
            this.Height = HeightSize;
            Canvas.SetLeft(this, DefaultX);
            Canvas.SetTop(this, DefaultY);
            this.BuildBackground();
            this.BuildTexts();
        }

        /// <summary>
        /// Shows one row per result, newest first: the round number and its total win.
        /// </summary>
        public void SetResults(IList<int[]> results)
        {
            for (int i = 0; i < resultTexts.Count; i++)
            {
                // Each entry needs at least two elements, and they are joined by three spaces, so
                // {12, 5000} becomes "12   5000". Rows past results.Count are blanked, and entries
                // past the ninth are ignored.
                resultTexts[i].Text = i < results.Count ? results[i][0] + "   " + results[i][1] : string.Empty;
            }
        }

        private void BuildBackground()
        {
            var background = new SpriteAnimationControl("ingame_last_result_board");
            background.Width = WidthSize;
            background.Height = HeightSize;
            this.Children.Add(background);
            // A ZIndex of -1 keeps the sprite behind the text rows added after it.
            Panel.SetZIndex(background, -1);
        }

        private void BuildTexts()
        {
            for (int i = 0; i < 9; i++)
            {
                var text = new TextBlock();
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Top;
                text.TextAlignment = TextAlignment.Center;
                Canvas.SetLeft(text, 29);
                // Rows are 20 apart from a top of 43, so row 0 sits at 43 and row 8 at 203.
                Canvas.SetTop(text, i * 20 + 43);
                resultTexts.Add(text);
                this.Children.Add(text);
            }
        }
    }
}
