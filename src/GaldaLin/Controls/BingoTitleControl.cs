using RenviRa.GaldaLin.Controls;
namespace RenviRa.GaldaLin.Controls
{
	public class BingoTitleControl : SpriteAnimationControl
	{
		public BingoTitleControl(string atlasKey) : base(atlasKey)
		{
		}

		public void SetWidth(double width)
		{
			Width = width;
		}

		public void SetHeight(double height)
		{
			Height = height;
		}

		/// <summary>
		/// Passes through to PlayAnimation with the same defaults of five loops and no reset at the
		/// end.
		/// </summary>
		public void Animate(string frame, int loopsTotal = 5, bool resetWhenEnds = false)
		{
			PlayAnimation(frame, loopsTotal, resetWhenEnds);
		}
	}
}
