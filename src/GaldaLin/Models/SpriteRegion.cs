using System.Windows;

namespace RenviRa.GaldaLin.Models
{
    /// <summary>
    /// One named sprite of an atlas: its rectangle on the atlas image and that image's path.
    /// </summary>
    public class SpriteRegion
    {
        public string Name { get; set; }
        public Int32Rect Rect { get; set; }
        public string ImagePath { get; set; }
    }
}
