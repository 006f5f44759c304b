/*
 * Holds one deserialized bingo result in private fields with getters only and no setters or logic,
 * so its values can come only from Json.NET field serialization. Each result nests ChartResult
 * objects next to its own win list, amounts and exception text.
 */
using System;
using System.Collections.Generic;

namespace RenviRa.GaldaLin
{
	/// <summary>
	/// Read-only view of one ticket's bingo outcome; Newtonsoft fills the private fields from the
	/// JSON by their field names.
	/// </summary>
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public  class BingoResult
	{
		/// <summary>
		/// Field-only serialization makes these field names the JSON keys, so renaming one stops
		/// that value from being read. The debugger attribute hides the raw fields so only the
		/// properties show.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<int> randomDrawNums;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int number;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ChartResult> charts;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<BingoWin> wins;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private decimal subTotalAmount;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool isWiningNumber;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private decimal jackpotContribute;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string exception;

		/// <summary>
		/// The getters return the stored list itself, so a caller who edits it changes this result.
		/// A key missing from the JSON leaves its field null or zero.
		/// </summary>
		public List<int> RandomDrawNums
		{
			get
			{
				return this.randomDrawNums;
			}
		}

		public int Number
		{
			get
			{
				return this.number;
			}
		}

		public List<ChartResult> Charts
		{
			get
			{
				return this.charts;
			}
		}

		public List<BingoWin> Wins
		{
			get
			{
				return this.wins;
			}
		}

		public decimal SubTotalAmount
		{
			get
			{
				return this.subTotalAmount;
			}
		}

		public bool IsWiningNumber
		{
			get
			{
				return this.isWiningNumber;
			}
		}

		public decimal JackpotContribute
		{
			get
			{
				return this.jackpotContribute;
			}
		}

		public string Exception
		{
			get
			{
				return this.exception;
			}
		}
     }
}
