/*
 * Builds a clickable button from stacked sprite layers: a normal frame always, optional pressed
 * and disabled frames, and a text label created on first use. Mouse handlers registered in the
 * constructor set a pressed flag, and RefreshVisualState combines that flag with IsEnabled to
 * choose which sprite layer is visible. A pulse from the base class makes the normal sprite cycle
 * between its normal and glow frames, but only when a glow frame name was supplied. Text offsets
 * live in a TranslateTransform on the label, which GetTextTransform fetches or creates.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviRa.GaldaLin.Controls
{
    /// <summary>
    /// 精灵按钮控件 - 基于GIF单帧播放的按钮
    /// 支持普通、按下、禁用状态
    /// </summary>
    public class SpriteButtonControl : GameButtonBase
    {
        protected SpriteAnimationControl normalSprite;
        protected SpriteAnimationControl pressedSprite;
        protected SpriteAnimationControl disabledSprite;
        protected TextBlock text;

        private readonly string normalFrameName;
        private readonly string glowFrameName;

        private bool isPressed = false;

        /// <summary>
        /// Creates the label lazily the first time SetText, GetTextTransform or an offset property
        /// is used, so a button that never gets text never adds a TextBlock to Children.
        /// </summary>
        private void EnsureText()
        {
            // 确保Text属性已初始化
            if (this.text != null)
            {
                return;
            }
            this.text = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Children.Add(this.text);
            // Z-index 4 sits above every sprite layer (3, 2 and 1), so the label stays on top
            // whichever frame is shown.
            Panel.SetZIndex(this.text, 4);
        }

        /// <summary>
        /// 设置文本
        /// </summary>
        /// <param name="text">文本内容</param>
        public void SetText(string text)
        {
            EnsureText();
            if (this.text.Text == text)
            {
                return;
            }
            this.text.Text = text;
        }

        /// <summary>
        /// 获取文本控件的平移变换
        /// </summary>
        /// <returns></returns>
        public TranslateTransform GetTextTransform()
        {
            EnsureText();
            // An existing TranslateTransform is reused, but any other kind of RenderTransform on
            // the label is replaced by a new TranslateTransform.
            if (this.text.RenderTransform is TranslateTransform transform)
            {
                return transform;
            }
            transform = new TranslateTransform();
            this.text.RenderTransform = transform;
            return transform;
        }

        /// <summary>
        /// 水平偏移量
        /// </summary>
        public double OffsetX
        {
            // Every access goes through GetTextTransform, so reading OffsetX on a button without
            // text creates the label and a transform, then returns 0.
            get => GetTextTransform().X;
            set => GetTextTransform().X = value;
        }

        /// <summary>
        /// 垂直偏移量
        /// </summary>
        public double OffsetY
        {
            get => GetTextTransform().Y;
            set => GetTextTransform().Y = value;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">按钮名称</param>
        /// <param name="normalFrameName">普通状态的帧名</param>
        /// <param name="glowFrameName">高亮状态的帧名</param>
        /// <param name="grayFrameName">灰色状态的帧名</param>
        public SpriteButtonControl(string name, string normalFrameName, string glowFrameName = null, string grayFrameName = null)
        {
            normalSprite = new(name);
            // The normal frame name is kept because OnPulseChanged restores it when pulsing stops.
            this.normalFrameName = normalFrameName;
            this.glowFrameName = glowFrameName;

            normalSprite.SetFrame(this.normalFrameName);
            Children.Add(normalSprite);
            Panel.SetZIndex(normalSprite, 3);

            // The pressed layer shows the glow frame. With no glow frame name, pressedSprite stays
            // null and pressing changes nothing visible.
            if (!string.IsNullOrEmpty(glowFrameName))
            {
                pressedSprite = new(name);
                pressedSprite.SetFrame(this.glowFrameName);
                pressedSprite.Visibility = Visibility.Hidden;
                Children.Add(pressedSprite);
                Panel.SetZIndex(pressedSprite, 2);
            }

            // The gray frame name is not stored, because only the disabled layer uses it.
            if (!string.IsNullOrEmpty(grayFrameName))
            {
                disabledSprite = new(name);
                disabledSprite.SetFrame(grayFrameName);
                disabledSprite.Visibility = Visibility.Hidden;
                Children.Add(disabledSprite);
                Panel.SetZIndex(disabledSprite, 1);
            }

            this.MouseLeftButtonDown += (sender, e) =>
            {
                // A disabled button never enters the pressed state.
                if (!IsEnabled)
                {
                    return;
                }
                isPressed = true;
                RefreshVisualState();
            };
            this.MouseLeftButtonUp += (sender, e) =>
            {
                // Release clears the flag even while the button is disabled.
                isPressed = false;
                RefreshVisualState();
            };
        }

        /// <summary>
        /// Shows the idle and pressed frames named baseDir + sub; hover and selected have no sprite
        /// here, derived buttons add their own.
        /// </summary>
        protected virtual void InitializeControl(string baseDir, string idleSub, string hoverSub, string pressedSub, string selectedSub = "")
        {
            normalSprite.SetFrame(baseDir + idleSub);
            // This is null-conditional because the pressed layer exists only when a glow frame was
            // given; otherwise pressedSub has no effect.
            pressedSprite?.SetFrame(baseDir + pressedSub);
        }

        /// <summary>
        /// Called with the new state name when a derived button's state changes.
        /// </summary>
        protected virtual void OnStateChanged(string state)
        {
        }

        /// <summary>
        /// 处理脉冲变化
        /// </summary>
        /// <param name="pulse">脉冲状态</param>
        public override void OnPulseChanged(bool pulse)
        {
            base.OnPulseChanged(pulse);
            // With no glow frame there is nothing to alternate, so the pulse only reaches the base
            // class.
            if (string.IsNullOrEmpty(glowFrameName))
            {
                return;
            }

            if (pulse)
            {
                // Alternates normal and glow frames with an interval of 500 ms (2 fps; Play takes
                // frames per second), looping until the pulse turns off.
                normalSprite.Play(new List<string> { normalFrameName, glowFrameName }, 2, true, null);
            }
            else
            {
                // Stopping the loop and then setting the frame puts the sprite back on the normal
                // frame.
                normalSprite.Stop();
                normalSprite.SetFrame(normalFrameName);
            }
        }

        /// <summary>
        /// 处理启用状态变化
        /// </summary>
        public override void OnEnabledChanged(bool enabled)
        {
            base.OnEnabledChanged(enabled);
            RefreshVisualState();
        }

        /// <summary>
        /// 刷新视觉状态
        /// </summary>
        // 刷新按钮视觉状态
        public void RefreshVisualState()
        {
            // Disabled outranks pressed. For example, IsEnabled false with a disabled sprite and
            // isPressed true gives showDisabled true and showPressed false, so only the disabled
            // layer shows. The same case without a disabled sprite makes both flags false.
            bool showDisabled = !IsEnabled && disabledSprite != null;
            bool showPressed = !showDisabled && isPressed && pressedSprite != null;

            if (pressedSprite != null)
            {
                pressedSprite.Visibility = showPressed ? Visibility.Visible : Visibility.Hidden;
            }
            if (disabledSprite != null)
            {
                disabledSprite.Visibility = showDisabled ? Visibility.Visible : Visibility.Hidden;
            }
            // The normal layer is visible exactly when neither other layer is, so at most one
            // sprite shows at a time.
            normalSprite.Visibility = showDisabled || showPressed ? Visibility.Hidden : Visibility.Visible;
            // Dimming is applied separately from layer choice. A disabled button without a
            // disabled sprite therefore shows its normal frame at half opacity.
            normalSprite.Opacity = IsEnabled ? 1.0 : 0.5;
        }
    }
}
