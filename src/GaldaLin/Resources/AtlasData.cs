/*
 * Holds one loaded sprite atlas: its bitmap, named frame rectangles, animations as lists of frame
 * names, and a per-instance cache of cropped bitmaps. Static getters expose each property, and the
 * static constructor stores their addresses, along with a cache factory and a no-op, in nint
 * tables.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace RenviRa.GaldaLin.Resources
{
    public partial class AtlasData
    {
        /// <summary>
        /// null! only silences the nullable warning, so all three properties start null. LoadAtlas
        /// sets them before the atlas is stored.
        /// </summary>
        public BitmapImage Image { get; set; } = null!;
        public Dictionary<string, Int32Rect> Frames { get; set; } = null!;
        public Dictionary<string, List<string>> Animations { get; set; } = null!;
        /// <summary>
        /// Get-only and set at construction, so each atlas owns one cache that starts empty and can
        /// be changed but not replaced.
        /// </summary>
        public Dictionary<string, CroppedBitmap> CroppedCache { get; } = [];

        private static nint[] ImageAccessTable;
        private static nint[] FramesAccessTable;
        private static nint[] AnimationsAccessTable;
        private static nint[] CroppedCacheAccessTable;
        private static nint[] InitializerTable;

        /// <summary>
        /// Runs once, before the first instance is made or any static member is used. The call
        /// order doesn't matter, since each call writes only its own field.
        /// </summary>
        static AtlasData()
        {
            InitInitializerTable();
            InitCroppedCacheAccessTable();
            InitAnimationsAccessTable();
            InitFramesAccessTable();
            InitImageAccessTable();
        }

        public static BitmapImage GetImageOf(AtlasData atlas) => atlas.Image;

        /// <summary>
        /// Each access table holds one address, that of the static getter for one property.
        /// </summary>
        private static unsafe void InitImageAccessTable()
        {
            ImageAccessTable = new nint[]
            {
                (nint)(delegate*<AtlasData, BitmapImage>)&GetImageOf,
            };
        }

        public static Dictionary<string, Int32Rect> GetFramesOf(AtlasData atlas) => atlas.Frames;

        private static unsafe void InitFramesAccessTable()
        {
            FramesAccessTable = new nint[]
            {
                (nint)(delegate*<AtlasData, Dictionary<string, Int32Rect>>)&GetFramesOf,
            };
        }

        public static Dictionary<string, List<string>> GetAnimationsOf(AtlasData atlas) => atlas.Animations;

        private static unsafe void InitAnimationsAccessTable()
        {
            AnimationsAccessTable = new nint[]
            {
                (nint)(delegate*<AtlasData, Dictionary<string, List<string>>>)&GetAnimationsOf,
            };
        }

        public static Dictionary<string, CroppedBitmap> GetCroppedCacheOf(AtlasData atlas) => atlas.CroppedCache;

        private static unsafe void InitCroppedCacheAccessTable()
        {
            CroppedCacheAccessTable = new nint[]
            {
                (nint)(delegate*<AtlasData, Dictionary<string, CroppedBitmap>>)&GetCroppedCacheOf,
            };
        }

        /// <summary>
        /// Returns a new dictionary, not any atlas's own CroppedCache.
        /// </summary>
        public static Dictionary<string, CroppedBitmap> CreateCroppedCache() => new();
        /// <summary>
        /// The table only needs an (object) → void slot beside the factory; it does nothing.
        /// </summary>
        public static void DiscardValue(object value)
        {
        }

        private static unsafe void InitInitializerTable()
        {
            InitializerTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, CroppedBitmap>>)&CreateCroppedCache,
                (nint)(delegate*<object, void>)&DiscardValue,
            };
        }
    }
}
