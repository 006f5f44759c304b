using System;
using System.Collections.Generic;
using System.Windows.Controls;
using RenviRa.GaldaLin.Helpers;

using RenviRa.GaldaLin.Controls;
namespace RenviRa.GaldaLin.Controls
{
	public class ReelSymbolControl : SpriteAnimationControl
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int index;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string iconCode;

		public ReelSymbolControl(string atlasKey) : base(atlasKey)
		{
		}

		/// <summary>
		/// Shows the symbol's code; index is its position in the reel's key list.
		/// </summary>
		public void SetSymbol(string code, int index)
		{
			Index = index;
			IconCode = code;
		}
		public int Index
		{
			set
			{
				index = value;
			}
			get
			{
				return index;
			}
		}
		public string IconCode
		{
			set
			{
				iconCode = value;
				// The glow frame for this code is kept as the normal frame, which SetBlur shows
				// when given no folder.
				string normalFrame = BingoReelConfig.GetGlowFrame(value);
				this.normalFrame = normalFrame;
				SetFrame(normalFrame);
				Stop();
			}
			get
			{
				return iconCode;
			}
		}
		private string normalFrame;
		private bool blurred;
		public void SetBlur(string folder)
		{
			if(!BlurFrame.Equals(blurred))
			{
				blurred = BlurFrame.Equals(blurred);
				// A null or empty folder shows the stored normal frame instead. That frame stays
				// null until IconCode has been set.
				string text = string.IsNullOrEmpty(folder) ? normalFrame : folder;
				SetFrame(text);
				Stop();
			}
		}

		/// <summary>
		/// The animation name is shown as the current frame first, then played as a one-frame list.
		/// </summary>
		public void PlayAnimation(string animation, int loopsTotal = 5, bool resetWhenEnds = false, Action<string> checkFrameFunc = null)
		{
			SetFrame(animation);
			List<string> frames = new List<string>();
			frames.Add(animation);
			Play(frames, loopsTotal, resetWhenEnds, checkFrameFunc);
		}

		private string BlurFrame => IconCode + "_blur";
	}
}
