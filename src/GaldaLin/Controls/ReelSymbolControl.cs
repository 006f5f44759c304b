using System;
using System.Collections.Generic;
using System.Windows.Controls;
using RenviRa.GaldaLin.Helpers;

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
				normalFrame = BingoReelConfig.GetGlowFrame(value);
				SetFrame(normalFrame);
				blurred = false;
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
			bool blur = !string.IsNullOrEmpty(folder);
			if(blur != blurred)
			{
				blurred = blur;
				// A null or empty folder shows the stored normal frame instead. That frame stays
				// null until IconCode has been set.
				string frame = string.IsNullOrEmpty(folder) ? normalFrame : folder;
				SetFrame(frame);
				Stop();
			}
		}

		/// <summary>
		/// The animation name is shown as the current frame first, then played once per loop without
		/// looping; a reset ends on the normal frame.
		/// </summary>
		public void PlayAnimation(string animation, int loopsTotal = 5, bool resetWhenEnds = false, Action<string> checkFrameFunc = null)
		{
			SetFrame(animation);
			List<string> frames = new List<string>();
			for (int loop = 0; loop < loopsTotal; loop++)
				frames.Add(animation);
			if (resetWhenEnds)
				frames.Add(normalFrame);
			Play(frames, loop: false, onFrameChanged: checkFrameFunc);
		}
	}
}
