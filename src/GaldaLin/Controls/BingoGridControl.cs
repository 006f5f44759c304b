/*
 * Builds a WPF Canvas showing a bingo card: a background sprite covering the whole control, a
 * header sprite in a strip along the top, a child canvas of tiles below that strip, a text block
 * for the win amount over the whole grid, and a "Bet" label with an amount. The constructor sizes
 * the control from the row and column counts and creates every layer. Build must run afterwards to
 * create the tiles, because SetTileState reads them from the tile array that Build fills. Text
 * blocks sit at z-index 1, above the other layers.
 */
using RenviRa.GaldaLin.Models;
using RenviRa.GaldaLin.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RenviRa.GaldaLin.Controls
{
    public class BingoGridControl : Canvas
    {
        private const string BetLabelText = "Bet :";
        private const string BetDefaultValue = "0";
        private const string WinPlaceholder = "0";
        private const double BetTop = 30;
        private const double BetLabelLeft = 100;
        private const double BetAmountLeft = 130;
        private const double HeaderWidth = 66;
        private const double HeaderHeight = 30;

        private readonly BingoTileControl[,] tiles;
        private readonly string backgroundFrame = "grid_frame";
        private Canvas tileContainer;
        private TextBlock gridText;
        private TextBlock betLabel;
        private TextBlock betAmount;
        private SpriteAnimationControl header;
        private ScaleTransform headerPulseTransform;

        public BingoGridControl(int row, int column)
        {
            // The array size is fixed here, so Build throws IndexOutOfRangeException if it is
            // given more rows or columns than were passed in.
            tiles = new BingoTileControl[row, column];
            Width = column * BingoTileControl.TileSize;
            // The height is the header strip plus the tile rows. For example, 5 rows give 30 + 5 ×
            // TileSize.
            Height = HeaderHeight + row * BingoTileControl.TileSize;
            // DefaultSkin deconstructs into a pair. Its second element is the font, and
            // CreateBetText uses its first element as a size multiplier.
            var (_, font) = AssetManager.DefaultSkin;
            // Setting these inheritable text properties on the canvas lets the child TextBlocks
            // pick them up.
            TextElement.SetFontFamily(this, AssetManager.GetFont(font));
            TextElement.SetFontSize(this, 17);
            // The order matters. Width and Height must be set before the background and text
            // layers copy them, and gridText must exist before ResetWin reads its Text.
            AddBackground();
            AddHeader(column);
            AddTileContainer(column);
            AddText();
            ResetWin();
            AddBetText();
        }

        /// <summary>
        /// Rows may have different lengths. Each tile is placed by its indices, in TileSize steps
        /// inside the container.
        /// </summary>
        public void Build(int[][] values)
        {
            for (var row = 0; row < values.Length; row++)
            {
                var rowValues = values[row];

                for (var column = 0; column < rowValues.Length; column++)
                {
                    var tile = new BingoTileControl(rowValues[column]);
                    BingoTileControl.SetLeft(tile, column * BingoTileControl.TileSize);
                    BingoTileControl.SetTop(tile, row * BingoTileControl.TileSize);
                    tileContainer.Children.Add(tile);
                    tiles[row, column] = tile;
                }
            }
        }

        /// <summary>
        /// Shows the tile at cell row * columns + column in a tile state ("normal", "marked", "win").
        /// </summary>
        public void SetTileState(int cell, string state)
        {
            // The flat index is split by the column count. With 5 columns, cell 12 gives row 2,
            // column 2.
            tiles[cell / tiles.GetLength(1), cell % tiles.GetLength(1)].SetState(state);
        }

        public void ResetWin()
        {
            SetText(WinPlaceholder);
        }

        private void AddBackground()
        {
            var background = new SpriteAnimationControl(AssetManager.SlotsImages.BingoGrid)
            {
                Width = Width,
                Height = Height
            };
            background.SetFrame(backgroundFrame);

            Children.Add(background);
        }

        private void AddHeader(int column)
        {
            header = new SpriteAnimationControl(AssetManager.DefaultSkin.BingoHeader)
            {
                Width = HeaderWidth,
                Height = HeaderHeight
            };
            // With 5 columns the left edge is 2.5 × 66 − 33 = 132, so the header's midpoint falls
            // at 165.
            SpriteAnimationControl.SetLeft(header, column / 2.0 * HeaderWidth - HeaderWidth / 2);
            SpriteAnimationControl.SetTop(header, 0);
            Canvas.SetZIndex(header, -1);
            Children.Add(header);
        }

        private void AddTileContainer(int column)
        {
            tileContainer = new Canvas();
            SpriteAnimationControl.SetLeft(tileContainer, 0);
            // Tiles begin below the header strip.
            SpriteAnimationControl.SetTop(tileContainer, HeaderHeight);
            Canvas.SetZIndex(tileContainer, -1);
            Children.Add(tileContainer);
        }

        private void AddText()
        {
            // The win text spans the full control and is centered horizontally.
            gridText = new TextBlock
            {
                Width = Width,
                Height = Height,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };

            SpriteAnimationControl.SetLeft(gridText, 0);
            SpriteAnimationControl.SetTop(gridText, 0);
            Canvas.SetZIndex(gridText, 1);
            Children.Add(gridText);
        }

        private void AddBetText()
        {
            betLabel = CreateBetText(BetLabelText, BetLabelLeft);
            betAmount = CreateBetText(BetDefaultValue, BetAmountLeft);
        }

        private TextBlock CreateBetText(string value, double left)
        {
            var (fontMultiplier, _) = AssetManager.DefaultSkin;
            var textBlock = new TextBlock
            {
                Text = value,
                FontSize = 3.5 * fontMultiplier,
            };

            SpriteAnimationControl.SetLeft(textBlock, left);
            SpriteAnimationControl.SetTop(textBlock, BetTop);
            Canvas.SetZIndex(textBlock, 1);
            Children.Add(textBlock);
            return textBlock;
        }

        public void SetText(string text)
        {
            // Assigning the text is skipped when it has not changed.
            if (gridText.Text == text)
            {
                return;
            }

            gridText.Text = text;
        }

        public void SetBet(int bet)
        {
            // Only the amount changes; the "Bet :" label stays fixed.
            betAmount.Text = bet.ToString();
        }
    }
}
