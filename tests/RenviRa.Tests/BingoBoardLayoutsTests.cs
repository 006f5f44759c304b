/*
 * Checks the fixed card layouts: Count cards of 25 numbers each, every number lying in its
 * column's range and none repeated on a card.
 */
using System.Collections.Generic;
using RenviRa.GaldaLin.Helpers;
using Xunit;

namespace RenviRa.Tests
{
    public class BingoBoardLayoutsTests
    {
        [Fact]
        public void Layouts_AreCountCards_OfDistinctNumbersInTheirColumns()
        {
            var layouts = BingoBoardLayouts.GetLayouts();
            Assert.Equal(BingoBoardLayouts.Count, layouts.GetLength(0));
            Assert.Equal(25, layouts.GetLength(1));

            for (int card = 0; card < BingoBoardLayouts.Count; card++)
            {
                var seen = new HashSet<int>();
                for (int cell = 0; cell < 25; cell++)
                {
                    // Cells run row by row, so the column is cell % 5; column 0 holds 1 to 15 and
                    // column 4 holds 61 to 75.
                    int column = cell % 5, number = layouts[card, cell];
                    Assert.InRange(number, 15 * column + 1, 15 * column + 15);
                    Assert.True(seen.Add(number));
                }
            }
        }
    }
}
