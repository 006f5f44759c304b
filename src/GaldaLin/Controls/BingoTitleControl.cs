using System.Collections.Generic;
using RenviRa.GaldaLin.Resources;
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
		/// Plays the atlas animation's frames once per loop without looping, five loops by default;
		/// a reset ends on its first frame.
		/// </summary>
		public void Animate(string frame, int loopsTotal = 5, bool resetWhenEnds = false)
		{
			var atlas = AssetManager.GetAtlas(atlasKey);
			if (atlas == null || !atlas.Animations.TryGetValue(frame, out var animation)) return;
			var frames = new List<string>();
			for (int loop = 0; loop < loopsTotal; loop++)
				frames.AddRange(animation);
			if (resetWhenEnds)
				frames.Add(animation[0]);
			Play(frames, loop: false);
		}
	}
}
