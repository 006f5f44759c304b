/*
 * Describes one chart inside a BingoResult, read the same field-only way: a number, a grid of
 * boolean flags as nested lists, and the chart's own wins.
 */
using System.Collections.Generic;

namespace RenviRa.GaldaLin
{
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public  class ChartResult
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int number;

		/// <summary>
		/// Each inner list is one row of flags, and nothing here checks that the rows are the same
		/// length.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<List<bool>> isSelecteds;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<BingoWin> wins;

		public int Number
		{
			get
			{
				return this.number;
			}
		}

		public List<List<bool>> IsSelecteds
		{
			get
			{
				return this.isSelecteds;
			}
		}

		public List<BingoWin> Wins
		{
			get
			{
				return this.wins;
			}
		}
     }
}
