/*
 * Shows single frames of a sprite atlas as an Image and steps through lists of frames on a
 * DispatcherTimer. The constructor looks up the atlas once. SetFrame crops a frame's rectangle
 * from the atlas image and reuses crops stored in the atlas's CroppedCache. Play shows the first
 * frame at once, then Timer_Tick moves the index on and passes each frame through
 * SetFrameAndNotify to SetFrame and the optional callback. Play calls Stop first, so only one
 * timer drives the control at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RenviRa.GaldaLin.Resources;

namespace RenviRa.GaldaLin.Controls
{
    public class SpriteAnimationControl : Image
    {
        protected readonly string atlasKey;
        /// <summary>
        /// Null when the lookup fails, and SetFrame then does nothing.
        /// </summary>
        private readonly AtlasData atlas;
        private DispatcherTimer timer;
        private List<string> animationFrames;
        private int currentIndex;
        private bool loopAnimation;
        private Action<string> onFrameChanged;

        public SpriteAnimationControl(string atlasKey)
        {
            this.atlasKey = atlasKey;
            this.atlas = AssetManager.GetAtlas(atlasKey);
            if (this.atlas == null)
                MessageBox.Show("Atlas not found: " + atlasKey);
            Stretch = Stretch.Uniform;
        }

        /// <summary>
        /// Canvas placement, for the callers that place sprites and other parts through this class.
        /// </summary>
        public static void SetLeft(UIElement element, double value) => Canvas.SetLeft(element, value);
        public static void SetTop(UIElement element, double value) => Canvas.SetTop(element, value);

        public void SetFrame(string frameName)
        {
            if (atlas == null || atlas.Frames == null)
                return;

            Int32Rect rect;
            // An unknown frame name leaves the current Source unchanged rather than failing.
            if (!atlas.Frames.TryGetValue(frameName, out rect))
                return;

            CroppedBitmap cropped;
            if (!atlas.CroppedCache.TryGetValue(frameName, out cropped))
            {
                cropped = new CroppedBitmap(atlas.Image, rect);
                cropped.Freeze();
                atlas.CroppedCache[frameName] = cropped;
            }

            Source = cropped;
        }

        public void PlayAnimation(string animationName, int fps = 12, bool loop = true, Action<string> onFrameChanged = null)
        {
            var animationAtlas = AssetManager.GetAtlas(atlasKey);
            if (animationAtlas != null && animationAtlas.Animations.ContainsKey(animationName))
                Play(animationAtlas.Animations[animationName], fps, loop, onFrameChanged);
        }

        public void Play(List<string> frames, int fps = 12, bool loop = true, Action<string> onFrameChanged = null)
        {
            // Stopping first drops any running timer, so a second Play restarts the animation
            // instead of adding a second timer. A null or empty list leaves the control stopped on
            // the frame it last showed.
            Stop();

            if (frames == null || frames.Count == 0)
                return;

            animationFrames = frames;
            loopAnimation = loop;
            currentIndex = 0;
            this.onFrameChanged = onFrameChanged;

            SetFrameAndNotify(animationFrames[currentIndex]);

            timer = new DispatcherTimer();
            // At the default of 12 fps the interval is 1/12 s, about 83 ms. An fps of 0 gives an
            // infinite value, which TimeSpan.FromSeconds rejects with an exception.
            timer.Interval = TimeSpan.FromSeconds(1.0 / fps);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (animationFrames == null)
                return;

            currentIndex++;
            // With three frames, Play shows index 0 and the next two ticks show 1 and 2. The third
            // tick reaches 3, which wraps to 0 when looping, or stops the timer with frame 2 still
            // shown.
            if (currentIndex >= animationFrames.Count)
            {
                if (loopAnimation)
                {
                    currentIndex = 0;
                }
                else
                {
                    Stop();
                    return;
                }
            }

            SetFrameAndNotify(animationFrames[currentIndex]);
        }

        private void SetFrameAndNotify(string frame)
        {
            SetFrame(frame);
            onFrameChanged?.Invoke(frame);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Stop();
                // Unhooking the handler lets the old timer go. The frame list and Source are kept,
                // so the last frame stays on screen.
                timer.Tick -= Timer_Tick;
                timer = null;
            }
        }
    }
}
