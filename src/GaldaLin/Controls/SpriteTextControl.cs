/*
 * Builds a game control that draws a centered TextBlock over a sprite-sheet background frame, and
 * exposes the text, its brush and a movable offset. The fields stay null until OnWindowsInit runs,
 * so every accessor needs that call to have happened first.
 */
using RenviRa.GaldaLin.Managers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviRa.GaldaLin.Controls
{
    public class SpriteTextControl : GameControlBase
    {
        private SpriteAnimationControl background;
        private TextBlock text;

        public Brush GetTextOutline() => text.Foreground;

        public void SetTextOutline(Brush brush)
        {
            // A null brush clears the local Foreground value, so the TextBlock falls back to its
            // inherited or default brush.
            if (brush == null)
                text.ClearValue(TextBlock.ForegroundProperty);
            else
                text.Foreground = brush;
        }

        public TranslateTransform Offset
        {
            get
            {
                // An existing TranslateTransform is reused; any other kind of RenderTransform is
                // replaced by a new one.
                var transform = text.RenderTransform as TranslateTransform;
                if (transform == null)
                {
                    transform = new TranslateTransform();
                    text.RenderTransform = transform;
                }
                return transform;
            }
        }

        public double X
        {
            get => Offset.X;
            set => Offset.X = value;
        }

        public double Y
        {
            get => Offset.Y;
            set => Offset.Y = value;
        }

        public string Text
        {
            get => GetText();
            set => SetText(value);
        }

        public string GetText() => text.Text;

        public void SetText(string value)
        {
            // Skips the write when the value is unchanged, avoiding a redundant Text property
            // change.
            if (text.Text == value)
                return;
            text.Text = value;
        }

        public SpriteTextControl(GameScene gameScene) : base(gameScene)
        {
            
        }

        public override void OnWindowsInit()
        {
            base.OnWindowsInit();
            background = new SpriteAnimationControl(GameModel.SCENE_DIR + "bingo_sprites.png");
            background.SetFrame("Number_BG1");
            Children.Add(background);
            text = new TextBlock();
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.VerticalAlignment = VerticalAlignment.Center;
            // Added after the background, so the text renders on top of it.
            Children.Add(text);
        }
    }
}
