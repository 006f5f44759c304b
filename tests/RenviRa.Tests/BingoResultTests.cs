/*
 * Checks that a server result in JSON deserializes into BingoResult, including its nested charts
 * and their win lists.
 */
using Newtonsoft.Json;
using RenviRa.GaldaLin;
using Xunit;

namespace RenviRa.Tests
{
    public class BingoResultTests
    {
        [Fact]
        public void ServerResultJson_FillsTheResultAndItsCharts()
        {
            // Keys mix camelCase with names such as Win_List and Line_Count; Newtonsoft matches
            // JSON names to properties without regard to case by default.
            const string json = @"{
                ""randomDrawNums"": [3, 18, 33, 48, 63, 5, 20, 35, 50, 65],
                ""number"": 12,
                ""charts"": [{
                    ""number"": 1,
                    ""isSelecteds"": [[true, true, true, true, true], [false, false, false, false, false],
                        [false, false, false, false, false], [false, false, false, false, false], [false, false, false, false, true]],
                    ""wins"": [{ ""Status"": ""Win"", ""WinAmount"": 2000, ""NewBalance"": 27000, ""Win_List"": [[0, 1, 2, 3, 4]], ""Line_Count"": 1 }]
                }],
                ""wins"": [{ ""Status"": ""Win"", ""WinAmount"": 2000, ""NewBalance"": 27000, ""Win_List"": [[0, 1, 2, 3, 4]], ""Line_Count"": 1 }],
                ""subTotalAmount"": 2000,
                ""isWiningNumber"": true,
                ""jackpotContribute"": 0.5,
                ""exception"": null
            }";

            var result = JsonConvert.DeserializeObject<BingoResult>(json);

            Assert.Equal(new[] { 3, 18, 33, 48, 63, 5, 20, 35, 50, 65 }, result.RandomDrawNums);
            Assert.Equal(12, result.Number);
            Assert.Equal(2000m, result.SubTotalAmount);
            Assert.True(result.IsWiningNumber);
            // 0.5 in JSON reads as the decimal 0.5m, and amounts such as 2000 likewise become
            // decimals.
            Assert.Equal(0.5m, result.JackpotContribute);
            Assert.Null(result.Exception);
            Assert.Equal(27000m, result.Wins[0].NewBalance);

            var chart = Assert.Single(result.Charts);
            Assert.Equal(1, chart.Number);
            // isSelecteds is five rows of five flags: row 0 is all true and row 4 has only its
            // last cell set, so [0][4] and [4][4] are true and [1][0] is false.
            Assert.Equal(5, chart.IsSelecteds.Count);
            Assert.True(chart.IsSelecteds[0][4]);
            Assert.True(chart.IsSelecteds[4][4]);
            Assert.False(chart.IsSelecteds[1][0]);
            // Win_List holds one list of cell indexes per winning line; here the first row, 0 to
            // 4, with Line_Count 1.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, chart.Wins[0].Win_List[0]);
            Assert.Equal(1, chart.Wins[0].Line_Count);
            Assert.Equal(2000m, chart.Wins[0].WinAmount);
        }
    }
}
