/*
 * Keeps process-wide caches of WPF bitmaps, sprite atlases and font families, each in its own
 * static dictionary keyed by a caller-chosen string. Each public load or get method runs as a
 * chain of one-line static helpers, and the load and get helpers for one kind return the same
 * dictionary, so anything loaded is seen by every later get. Images and fonts load once per key,
 * while an atlas load replaces the entry. Image and font gets throw for an unknown key, but
 * GetAtlas returns null. Seven Init methods store helper addresses as nint in tables, and
 * InitInitializerTable holds wrappers for those seven plus three dictionary factories.
 */
using RenviRa.GaldaLin.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRa.GaldaLin.Resources
{
    public static partial class AssetManager
    {
        /// <summary>
        /// Keys use the default string comparer, so they are ordinal and case-sensitive: "Logo" and
        /// "logo" are two entries. The field is readonly, so the dictionary object is never
        /// swapped, only filled.
        /// </summary>
        private static readonly Dictionary<string, BitmapImage> Images = [];
        private static readonly Dictionary<string, AtlasData> Atlases = [];
        private static readonly Dictionary<string, FontFamily> FontFamilies = [];
        /// <summary>
        /// Each table holds static method addresses cast to nint, which drops their signatures. A
        /// reader must cast an entry back to the exact delegate* type it was built from, and an
        /// index means nothing without the order in the matching Init method. Every table stays
        /// null until its Init method runs.
        /// </summary>
        private static nint[] ImageLoadTable;
        private static nint[] BitmapLoadTable;
        private static nint[] ImageGetTable;
        private static nint[] AtlasLoadTable;
        private static nint[] FontLoadTable;
        private static nint[] FontGetTable;
        private static nint[] AtlasGetTable;
        private static nint[] InitializerTable;
        /// <summary>
        /// The skin the bingo screen draws with: a font size multiplier and the font's key.
        /// </summary>
        public sealed record Skin(double FontMultiplier, string FontKey)
        {
            /// <summary>
            /// Atlas key of the card header.
            /// </summary>
            public string BingoHeader => "galdalin/bingo_header";
        }

        /// <summary>
        /// Multiplier 4 with key "MainFont"; GetFont(DefaultSkin.FontKey) throws until LoadFont has
        /// stored a family under exactly that key.
        /// </summary>
        public static readonly Skin DefaultSkin = new(4, "MainFont");

        /// <summary>
        /// The key is const, so callers compile the string in. GetAtlas finds the frame only if an
        /// atlas was loaded under this same string.
        /// </summary>
        public static class SlotsImages
        {
            /// <summary>
            /// Atlas key of the card frame.
            /// </summary>
            public const string BingoGrid = "galdalin/bingo_grid";
        }

        /// <summary>
        /// A key already loaded is kept; the load table tests the key before loading.
        /// </summary>
        public static void LoadImage(string key, string path)
        {
            // The check and the store both use the shared Images dictionary. A second call with a
            // known key returns before path is read, so a different file under the same key is
            // ignored. If LoadImageBitmap throws, nothing is stored.
            var images = ImagesForLoad();
            if (ContainsImageForLoad(images, key)) return;
            StoreImage(images, key, LoadImageBitmap(path));
        }

        /// <summary>
        /// Reads the whole file at EndInit (OnLoad), so the file is not held open, and freezes the
        /// result. A missing file throws.
        /// </summary>
        public static BitmapImage LoadFrozenBitmap(string path)
        {
            var bitmap = CreateBitmapImage();
            // BitmapImage accepts property changes only between BeginInit and EndInit; setting
            // UriSource or CacheOption after EndInit throws.
            BeginBitmapInit(bitmap);
            SetBitmapCacheOption(bitmap, BitmapCacheOption.OnLoad);
            SetBitmapUriSource(bitmap, CreateUri(path, UriKind.RelativeOrAbsolute));
            EndBitmapInit(bitmap);
            // Freeze has to come after EndInit, because a frozen object can no longer be changed.
            // Once frozen, the bitmap can be read from any thread.
            FreezeResource(bitmap);
            return bitmap;
        }

        public static BitmapImage GetImage(string key)
        {
            var images = ImagesForGet();
            // Example: GetImage("logo") with no such key throws a plain Exception reading "Image
            // not found: logo". Checking first keeps the indexer's KeyNotFoundException from
            // surfacing instead.
            if (!ContainsImageForGet(images, key)) throw CreateImageException(ConcatImageMessage("Image not found: ", key));
            return GetImageEntry(images, key);
        }

        public static void LoadAtlas(string key, string pngPath, string jsonPath)
        {
            // Unlike LoadImage, there is no key check. The atlas is built in full first, and
            // StoreAtlas at the end overwrites any entry with the same key, so a throw from the
            // bitmap or either JSON read leaves the earlier entry in place.
            var atlas = CreateAtlasData();
            SetAtlasImage(atlas, LoadAtlasBitmap(pngPath));
            // jsonPath goes to both SpriteParser calls, once for frames and once for animations.
            SetAtlasFrames(atlas, LoadAtlasFrames(jsonPath));
            SetAtlasAnimations(atlas, LoadAtlasAnimations(jsonPath));
            StoreAtlas(AtlasesForLoad(), key, atlas);
        }

        /// <summary>
        /// Null for an unknown key; the controls check for it and say so.
        /// </summary>
        public static AtlasData GetAtlas(string key)
        {
            var atlases = AtlasesForGet();
            // Checking before indexing means an unknown key gives null rather than an exception.
            // GetImage and GetFont throw in the same case.
            return ContainsAtlasForGet(atlases, key) ? GetAtlasEntry(atlases, key) : null;
        }

        /// <summary>
        /// Takes the first family in the font file; a file with none throws.
        /// </summary>
        public static void LoadFont(string key, string path)
        {
            var fonts = FontFamiliesForLoad();
            // As in LoadImage, a known key returns before path is read, so the first family stored
            // under a key stays.
            if (ContainsFontForLoad(fonts, key)) return;
            // FirstOrDefault gives null when GetFontFamilies finds no family, and the next line
            // turns that into an exception.
            var family = FirstFontFamily(GetFontFamiliesAt(path));
            // This message names the path, for example "Font not found: fonts/main.ttf". GetFont's
            // message, with the same prefix, names the key instead.
            if (family == null) throw CreateFontLoadException(ConcatFontLoadMessage("Font not found: ", path));
            StoreFontFamily(fonts, key, family);
        }

        public static FontFamily GetFont(string key)
        {
            var fonts = FontFamiliesForGet();
            // Example: GetFont("MainFont") before any LoadFont under that key throws "Font not
            // found: MainFont".
            if (!ContainsFontForGet(fonts, key)) throw CreateFontException(ConcatFontMessage("Font not found: ", key));
            return GetFontEntry(fonts, key);
        }

        /// <summary>
        /// Loads the image an atlas file names, so GetImage finds it under its file name.
        /// </summary>
        public static void RegisterImageFromAtlas(string fileName, string path) => LoadImage(fileName, path);

        /// <summary>
        /// From here the helpers are public one-liners. ImagesForLoad and ImagesForGet return the
        /// same Images instance.
        /// </summary>
        public static Dictionary<string, BitmapImage> ImagesForLoad() => Images;

        public static bool ContainsImageForLoad(Dictionary<string, BitmapImage> images, string key) => images.ContainsKey(key);
        public static BitmapImage LoadImageBitmap(string path) => LoadFrozenBitmap(path);
        /// <summary>
        /// Indexer assignment adds or replaces; LoadImage reaches it only after the key check has
        /// failed.
        /// </summary>
        public static void StoreImage(Dictionary<string, BitmapImage> images, string key, BitmapImage image) => images[key] = image;

        private static unsafe void InitImageLoadTable()
        {
            // Four entries, in the order LoadImage calls them: dictionary, check, load, store.
            ImageLoadTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, BitmapImage>>)&ImagesForLoad,
                (nint)(delegate*<Dictionary<string, BitmapImage>, string, bool>)&ContainsImageForLoad,
                (nint)(delegate*<string, BitmapImage>)&LoadImageBitmap,
                (nint)(delegate*<Dictionary<string, BitmapImage>, string, BitmapImage, void>)&StoreImage,
            };
        }

        public static BitmapImage CreateBitmapImage() => new();
        public static void BeginBitmapInit(BitmapImage bitmap) => bitmap.BeginInit();
        public static void SetBitmapCacheOption(BitmapImage bitmap, BitmapCacheOption option) => bitmap.CacheOption = option;
        public static Uri CreateUri(string uriString, UriKind kind) => new(uriString, kind);
        public static void SetBitmapUriSource(BitmapImage bitmap, Uri source) => bitmap.UriSource = source;
        public static void EndBitmapInit(BitmapImage bitmap) => bitmap.EndInit();
        public static void FreezeResource(Freezable freezable) => freezable.Freeze();

        private static unsafe void InitBitmapLoadTable()
        {
            // Seven entries, in the order LoadFrozenBitmap calls them, from construction through
            // Freeze.
            BitmapLoadTable = new nint[]
            {
                (nint)(delegate*<BitmapImage>)&CreateBitmapImage,
                (nint)(delegate*<BitmapImage, void>)&BeginBitmapInit,
                (nint)(delegate*<BitmapImage, BitmapCacheOption, void>)&SetBitmapCacheOption,
                (nint)(delegate*<string, UriKind, Uri>)&CreateUri,
                (nint)(delegate*<BitmapImage, Uri, void>)&SetBitmapUriSource,
                (nint)(delegate*<BitmapImage, void>)&EndBitmapInit,
                (nint)(delegate*<Freezable, void>)&FreezeResource,
            };
        }

        public static Dictionary<string, BitmapImage> ImagesForGet() => Images;
        public static bool ContainsImageForGet(Dictionary<string, BitmapImage> images, string key) => images.ContainsKey(key);
        public static string ConcatImageMessage(string first, string second) => first + second;
        /// <summary>
        /// Builds a plain System.Exception, so a caller can't catch a narrower type for a missing
        /// image.
        /// </summary>
        public static Exception CreateImageException(string message) => new(message);
        public static BitmapImage GetImageEntry(Dictionary<string, BitmapImage> images, string key) => images[key];

        private static unsafe void InitImageGetTable()
        {
            // Same order as GetImage: dictionary, check, message, exception, entry.
            ImageGetTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, BitmapImage>>)&ImagesForGet,
                (nint)(delegate*<Dictionary<string, BitmapImage>, string, bool>)&ContainsImageForGet,
                (nint)(delegate*<string, string, string>)&ConcatImageMessage,
                (nint)(delegate*<string, Exception>)&CreateImageException,
                (nint)(delegate*<Dictionary<string, BitmapImage>, string, BitmapImage>)&GetImageEntry,
            };
        }

        public static AtlasData CreateAtlasData() => new();
        /// <summary>
        /// Atlas sheets go through the same fully read, frozen load as images, but they are not
        /// added to Images.
        /// </summary>
        public static BitmapImage LoadAtlasBitmap(string path) => LoadFrozenBitmap(path);
        public static void SetAtlasImage(AtlasData atlas, BitmapImage image) => atlas.Image = image;
        public static Dictionary<string, Int32Rect> LoadAtlasFrames(string path) => SpriteParser.LoadFrameDictionary(path);
        /// <summary>
        /// The setters replace the property outright. They don't merge into an existing dictionary.
        /// </summary>
        public static void SetAtlasFrames(AtlasData atlas, Dictionary<string, Int32Rect> frames) => atlas.Frames = frames;
        public static Dictionary<string, List<string>> LoadAtlasAnimations(string path) => SpriteParser.LoadAnimations(path);
        public static void SetAtlasAnimations(AtlasData atlas, Dictionary<string, List<string>> animations) => atlas.Animations = animations;
        public static Dictionary<string, AtlasData> AtlasesForLoad() => Atlases;
        public static void StoreAtlas(Dictionary<string, AtlasData> atlases, string key, AtlasData atlas) => atlases[key] = atlas;

        private static unsafe void InitAtlasLoadTable()
        {
            // Nine entries, in the order LoadAtlas evaluates them, with each loader placed just
            // before its setter and the store last.
            AtlasLoadTable = new nint[]
            {
                (nint)(delegate*<AtlasData>)&CreateAtlasData,
                (nint)(delegate*<string, BitmapImage>)&LoadAtlasBitmap,
                (nint)(delegate*<AtlasData, BitmapImage, void>)&SetAtlasImage,
                (nint)(delegate*<string, Dictionary<string, Int32Rect>>)&LoadAtlasFrames,
                (nint)(delegate*<AtlasData, Dictionary<string, Int32Rect>, void>)&SetAtlasFrames,
                (nint)(delegate*<string, Dictionary<string, List<string>>>)&LoadAtlasAnimations,
                (nint)(delegate*<AtlasData, Dictionary<string, List<string>>, void>)&SetAtlasAnimations,
                (nint)(delegate*<Dictionary<string, AtlasData>>)&AtlasesForLoad,
                (nint)(delegate*<Dictionary<string, AtlasData>, string, AtlasData, void>)&StoreAtlas,
            };
        }

        public static Dictionary<string, FontFamily> FontFamiliesForLoad() => FontFamilies;
        public static bool ContainsFontForLoad(Dictionary<string, FontFamily> fonts, string key) => fonts.ContainsKey(key);
        public static ICollection<FontFamily> GetFontFamiliesAt(string location) => Fonts.GetFontFamilies(location);
        /// <summary>
        /// FirstOrDefault yields null on an empty collection instead of throwing, which LoadFont
        /// checks.
        /// </summary>
        public static FontFamily FirstFontFamily(IEnumerable<FontFamily> families) => families.FirstOrDefault();
        public static string ConcatFontLoadMessage(string first, string second) => first + second;
        public static Exception CreateFontLoadException(string message) => new(message);
        public static void StoreFontFamily(Dictionary<string, FontFamily> fonts, string key, FontFamily family) => fonts[key] = family;

        private static unsafe void InitFontLoadTable()
        {
            // Same order as LoadFont, including the message and exception helpers it reaches only
            // when no family is found.
            FontLoadTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, FontFamily>>)&FontFamiliesForLoad,
                (nint)(delegate*<Dictionary<string, FontFamily>, string, bool>)&ContainsFontForLoad,
                (nint)(delegate*<string, ICollection<FontFamily>>)&GetFontFamiliesAt,
                (nint)(delegate*<IEnumerable<FontFamily>, FontFamily>)&FirstFontFamily,
                (nint)(delegate*<string, string, string>)&ConcatFontLoadMessage,
                (nint)(delegate*<string, Exception>)&CreateFontLoadException,
                (nint)(delegate*<Dictionary<string, FontFamily>, string, FontFamily, void>)&StoreFontFamily,
            };
        }

        public static Dictionary<string, FontFamily> FontFamiliesForGet() => FontFamilies;
        public static bool ContainsFontForGet(Dictionary<string, FontFamily> fonts, string key) => fonts.ContainsKey(key);
        public static string ConcatFontMessage(string first, string second) => first + second;
        public static Exception CreateFontException(string message) => new(message);
        public static FontFamily GetFontEntry(Dictionary<string, FontFamily> fonts, string key) => fonts[key];

        private static unsafe void InitFontGetTable()
        {
            // Same five-slot layout as ImageGetTable: dictionary, check, message, exception,
            // entry.
            FontGetTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, FontFamily>>)&FontFamiliesForGet,
                (nint)(delegate*<Dictionary<string, FontFamily>, string, bool>)&ContainsFontForGet,
                (nint)(delegate*<string, string, string>)&ConcatFontMessage,
                (nint)(delegate*<string, Exception>)&CreateFontException,
                (nint)(delegate*<Dictionary<string, FontFamily>, string, FontFamily>)&GetFontEntry,
            };
        }

        public static Dictionary<string, AtlasData> AtlasesForGet() => Atlases;
        public static bool ContainsAtlasForGet(Dictionary<string, AtlasData> atlases, string key) => atlases.ContainsKey(key);
        public static string ConcatAtlasMessage(string first, string second) => first + second;
        public static Exception CreateAtlasException(string message) => new(message);
        public static AtlasData GetAtlasEntry(Dictionary<string, AtlasData> atlases, string key) => atlases[key];

        private static unsafe void InitAtlasGetTable()
        {
            // Follows the same five-slot layout as the image and font get tables.
            AtlasGetTable = new nint[]
            {
                (nint)(delegate*<Dictionary<string, AtlasData>>)&AtlasesForGet,
                (nint)(delegate*<Dictionary<string, AtlasData>, string, bool>)&ContainsAtlasForGet,
                (nint)(delegate*<string, string, string>)&ConcatAtlasMessage,
                (nint)(delegate*<string, Exception>)&CreateAtlasException,
                (nint)(delegate*<Dictionary<string, AtlasData>, string, AtlasData>)&GetAtlasEntry,
            };
        }

        /// <summary>
        /// Public wrappers over the private Init methods. Calling one again replaces its table with
        /// a new array holding the same addresses.
        /// </summary>
        public static void CallInitAtlasGetTable() => InitAtlasGetTable();
        public static void CallInitFontGetTable() => InitFontGetTable();
        public static void CallInitFontLoadTable() => InitFontLoadTable();
        public static void CallInitAtlasLoadTable() => InitAtlasLoadTable();
        public static void CallInitImageGetTable() => InitImageGetTable();
        public static void CallInitBitmapLoadTable() => InitBitmapLoadTable();
        public static void CallInitImageLoadTable() => InitImageLoadTable();
        /// <summary>
        /// Each factory returns a fresh, empty dictionary, separate from the readonly caches above.
        /// </summary>
        public static Dictionary<string, BitmapImage> CreateImagesDictionary() => new();
        public static Dictionary<string, AtlasData> CreateAtlasesDictionary() => new();
        public static Dictionary<string, FontFamily> CreateFontFamiliesDictionary() => new();

        private static unsafe void InitInitializerTable()
        {
            // Ten slots: the seven wrappers, in an order unlike the field declarations, then the
            // three dictionary factories. None of them is called here; only their addresses are
            // stored.
            InitializerTable = new nint[]
            {
                (nint)(delegate*<void>)&CallInitAtlasGetTable,
                (nint)(delegate*<void>)&CallInitFontGetTable,
                (nint)(delegate*<void>)&CallInitFontLoadTable,
                (nint)(delegate*<void>)&CallInitAtlasLoadTable,
                (nint)(delegate*<void>)&CallInitImageGetTable,
                (nint)(delegate*<void>)&CallInitBitmapLoadTable,
                (nint)(delegate*<void>)&CallInitImageLoadTable,
                (nint)(delegate*<Dictionary<string, BitmapImage>>)&CreateImagesDictionary,
                (nint)(delegate*<Dictionary<string, AtlasData>>)&CreateAtlasesDictionary,
                (nint)(delegate*<Dictionary<string, FontFamily>>)&CreateFontFamiliesDictionary,
            };
        }
    }
}
