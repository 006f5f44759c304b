/*
 * Makes a chip button for a given value, built on SpriteButtonControl with sprite names taken from
 * that value, and adds a glow overlay that marks the chip as selected. Selection goes through
 * OnStateChanged, which shows the overlay for "selected" and hides it for any other state.
 */
namespace RenviRa.GaldaLin.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class ChipButtonControl : SpriteButtonControl
    {
        private SpriteAnimationControl selectionOverlay;

        private readonly int    value;

        public ChipButtonControl(int value) : base("galdalin/chip", "chip_" + value, "chip_" + value + "_pressed")
        {
            this.value = value;
            // 120 square, so the chips placed 123 apart in the selector do not overlap.
            Width = 120;
            Height = 120;
            // This call goes through the override below, so the glow overlay is created right
            // after the base sprites are set up.
            InitializeControl("chip_" + value, "", "_hover", "_pressed", "_selected");
        }

        public int Value => value;

        public void SetSelected(bool selected) => OnStateChanged(selected ? "selected" : "idle");

        public void SetEnabled(bool enabled) => IsEnabled = enabled;

        protected override void InitializeControl(string baseDir, string idleSub, string hoverSub, string pressedSub, string selectedSub = "")
        {
            base.InitializeControl(baseDir, idleSub, hoverSub, pressedSub, selectedSub);
            CreateSelectionOverlay();
        }
        private void CreateSelectionOverlay()
        {
            selectionOverlay = new SpriteAnimationControl("galdalin/chip/glow");
            selectionOverlay.SetFrame("glow");
            // The 200-unit glow is larger than the 120-unit chip, and the top z-index keeps it
            // drawn over the chip's other children.
            selectionOverlay.Width = 200;
            selectionOverlay.Height = 200;
            // Hidden at start; ShowSelection and HideSelection only change opacity, so the overlay
            // stays in the tree.
            selectionOverlay.Opacity = 0;
            Children.Add(selectionOverlay);
            Panel.SetZIndex(selectionOverlay, int.MaxValue);
        }

        protected override void OnStateChanged(string state)
        {
            if (state == "selected")
            {
                ShowSelection();
            }
            else
            {
                HideSelection();
            }
        }

        private void ShowSelection()
        {
            selectionOverlay.Opacity = 1;
        }

        private void HideSelection()
        {
            selectionOverlay.Opacity = 0;
        }
    }
}
