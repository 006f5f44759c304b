/*
 * Shows a background sprite with three chip buttons worth 1000, 5000 and 10000, and tracks which
 * one the user picked. Clicking a chip deselects the previous one, selects the new one and raises
 * ChipSelected with its value. Value reads the current pick. ClearSelection drops it and reports
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RenviRa.GaldaLin.Controls
{
    public class ChipSelectorControl : Canvas
    {
        public const double DefaultX = 178;
        /// <summary>
        /// DefaultY plus the control's height of 146 equals 732.
        /// </summary>
        public const double DefaultY = 732 - 146;

        private readonly List<ChipButtonControl> chips = new List<ChipButtonControl>();
        private ChipButtonControl selectedChip;

        public event Action<int> ChipSelected;

        public ChipSelectorControl()
        {
            this.Width = 370;
            this.Height = 146;
            this.AddBackground();
            // The chips sit 123 apart, at x 0, 123 and 246.
            this.AddChip(1000, 0);
            this.AddChip(5000, 123);
            this.AddChip(10000, 246);
        }

        private void AddBackground()
        {
            var background = new SpriteAnimationControl("ingame_button_bg");
            background.Width = 370;
            background.Height = 146;
            Children.Add(background);
        }

        private void AddChip(int value, double x)
        {
            var chip = new ChipButtonControl(value);
            Canvas.SetLeft(chip, x);
            Canvas.SetTop(chip, 10);
            chip.MouseLeftButtonUp += (sender, e) => this.SelectChip(chip);
            this.chips.Add(chip);
            this.Children.Add(chip);
        }

        /// <summary>
        /// This is 0 whenever no chip is selected, both at start and after ClearSelection.
        /// </summary>
        public int Value => this.selectedChip?.Value ?? 0;

        private void SelectChip(ChipButtonControl chip)
        {
            // Clicking the chip that is already selected changes nothing and raises no event.
            if (this.selectedChip == chip)
            {
                return;
            }

            // The null check covers the first pick, when there is no earlier chip to deselect.
            this.selectedChip?.SetSelected(false);
            this.selectedChip = chip;
            this.selectedChip.SetSelected(true);

            this.ChipSelected?.Invoke(this.selectedChip.Value);
        }

        public void SetEnabled(bool enabled)
        {
            foreach (var chip in this.chips)
            {
                chip.SetEnabled(enabled);
            }
        }

        public void ClearSelection()
        {
            this.selectedChip?.SetSelected(false);
            this.selectedChip = null;
            // This raises 0 even when nothing was selected beforehand.
            this.ChipSelected?.Invoke(0);
        }
    }
}
