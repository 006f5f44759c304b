/*
 * Wraps a WPF Image that shows one background picture: the constructor fetches a bitmap through
 * AssetManager, assigns it as the source, stretches it to fill and pins the element's size to the
 * bitmap's. The static setters take any Image or FrameworkElement, so other code can apply the
 * same steps without this class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using RenviRa.GaldaLin.Resources;

namespace RenviRa.GaldaLin.Controls
{
    /// <summary>
    /// 빙고 배경 이미지 컨트롤
    /// </summary>
    public class BingoBackgroundControl : Image
    {
        public BingoBackgroundControl(string fileName)
        {
            // Width and Height are read from this bitmap below, so the image must be loaded before
            // the size is set.
            var image = LoadBackgroundImage(fileName);
            SetBackgroundImage(this, image);
            SetStretchMode(this, Stretch.Fill);
            // The image's own size in device-independent units.
            SetSize(this, image.Width, image.Height);
        }

        public static BitmapImage LoadBackgroundImage(string fileName)
        {
            return AssetManager.GetImage(fileName);
        }

        public static void SetBackgroundImage(Image image, ImageSource source)
        {
            image.Source = source;
        }

        public static void SetStretchMode(Image image, System.Windows.Media.Stretch stretchMode)
        {
            image.Stretch = stretchMode;
        }

        public static void SetSize(FrameworkElement element, double width, double height)
        {
            element.Width = width;
            element.Height = height;
        }
    }
}
