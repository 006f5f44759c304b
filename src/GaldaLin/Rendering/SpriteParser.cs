/*
 * Turns a sprite atlas JSON file, read with Newtonsoft's JObject, into a name-to-region map of
 * pixel rectangles and image paths. ParseSpriteAtlas accepts either one atlas whose sprites sit
 * under a contents object, or a flat object whose every property is a sprite carrying its own
 * atlas image. LoadFrameDictionary, LoadAnimations and LoadSpriteAtlas each call ParseSpriteAtlas
 * and then reshape or locate its result. The single-atlas form also registers its image with
 * AssetManager as a side effect.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using RenviRa.GaldaLin.Models;
using RenviRa.GaldaLin.Resources;

namespace RenviRa.GaldaLin.Rendering
{
    /// <summary>
    /// Sprite Atlas JSON Parser — sprite_atlas.json을 파싱하여 SpriteRegion 매핑 사전을 구축
    /// AssetManager와 연동하여 이미지 경로를 관리
    /// </summary>
    public static class SpriteParser
    {
        /// <summary>
        /// sprite_atlas JSON 파일을 파싱하여 SpriteRegion 딕셔너리 반환
        /// </summary>
        public static Dictionary<string, SpriteRegion> ParseSpriteAtlas(string jsonPath)
        {
            var regions = new Dictionary<string, SpriteRegion>();

            // A missing file yields an empty map and a debug message rather than an exception.
            if (!File.Exists(jsonPath))
            {
                System.Diagnostics.Debug.WriteLine($"[SpriteParser] File not found: {jsonPath}");
                return regions;
            }

            string jsonText = File.ReadAllText(jsonPath);
            // Malformed JSON, or a root that is not an object, throws here, and nothing in this
            // method catches it.
            JObject root = JObject.Parse(jsonText);

            // 단일 아틀라스 파일 형식: contents, atlasImage, atlasOffset
            var contents = root["contents"] as JObject;
            // The presence of a contents object chooses the single-atlas form; without it the else
            // branch treats every top-level property as a sprite.
            if (contents != null)
            {
                string atlasImage = root["atlasImage"]?.ToString() ?? "";
                JArray atlasOffset = root["atlasOffset"] as JArray;
                int imgX = 0, imgY = 0;
                if (atlasOffset != null && atlasOffset.Count >= 2)
                {
                    imgX = (int)atlasOffset[0];
                    imgY = (int)atlasOffset[1];
                }

                // 아틀라스 이미지 경로를 AssetManager에 등록
                if (!string.IsNullOrEmpty(atlasImage))
                {
                    // The atlas is registered under its bare file name, so a path such as
                    // Atlas/ui.png is known as ui.png, alongside the full path.
                    string fileName = Path.GetFileName(atlasImage);
                    AssetManager.RegisterImageFromAtlas(fileName, atlasImage);
                }

                foreach (var prop in contents.Properties())
                {
                    string spriteName = prop.Name;
                    var contentData = prop.Value as JObject;
                    // Entries that are not objects, or that lack a spriteRect object, are skipped
                    // without a message.
                    if (contentData == null) continue;

                    var spriteRect = contentData["spriteRect"] as JObject;
                    if (spriteRect == null) continue;

                    // A missing coordinate or size falls back to 0, so a rectangle with no width
                    // or height is still stored.
                    int x = spriteRect["x"] != null ? (int)spriteRect["x"] : 0;
                    int y = spriteRect["y"] != null ? (int)spriteRect["y"] : 0;
                    int w = spriteRect["width"] != null ? (int)spriteRect["width"] : 0;
                    int h = spriteRect["height"] != null ? (int)spriteRect["height"] : 0;

                    // Indexer assignment rather than Add, so a repeated sprite name keeps the last
                    // entry instead of throwing.
                    regions[spriteName] = new SpriteRegion
                    {
                        Name = spriteName,
                        Rect = new System.Windows.Int32Rect(x, y, w, h),
                        ImagePath = atlasImage
                    };
                }
            }
            else
            {
                // 여러 아틀라스 파일 형식 (스프라이트 매핑)
                foreach (var prop in root.Properties())
                {
                    string spriteName = prop.Name;
                    var atlasData = prop.Value as JObject;
                    if (atlasData == null) continue;

                    // In this form each sprite names its own atlas, and nothing is registered with
                    // AssetManager.
                    string atlasImage = atlasData["atlasImage"]?.ToString() ?? "";
                    if (atlasData["spriteRect"] is JObject rect)
                    {
                        int x = rect["x"] != null ? (int)rect["x"] : 0;
                        int y = rect["y"] != null ? (int)rect["y"] : 0;
                        int w = rect["width"] != null ? (int)rect["width"] : 0;
                        int h = rect["height"] != null ? (int)rect["height"] : 0;

                        regions[spriteName] = new SpriteRegion
                        {
                            Name = spriteName,
                            Rect = new System.Windows.Int32Rect(x, y, w, h),
                            ImagePath = atlasImage
                        };
                    }
                }
            }

            return regions;
        }

        /// <summary>
        /// Frame name → rectangle in the atlas image.
        /// </summary>
        public static Dictionary<string, System.Windows.Int32Rect> LoadFrameDictionary(string jsonPath)
        {
            // Keeps only each region's rectangle; the image path is dropped.
            return ParseSpriteAtlas(jsonPath).ToDictionary(region => region.Key, region => region.Value.Rect);
        }

        /// <summary>
        /// Frames named &lt;animation&gt;_&lt;n&gt; form one animation, in file order; names without
        /// an underscore belong to none.
        /// </summary>
        public static Dictionary<string, List<string>> LoadAnimations(string jsonPath)
        {
            var animations = new Dictionary<string, List<string>>();
            foreach (string name in ParseSpriteAtlas(jsonPath).Keys)
            {
                // Worked example: hero_walk_3 cuts at index 9, giving the animation hero_walk;
                // idle has no underscore (-1) and _x cuts at 0, so both are skipped.
                int cut = name.LastIndexOf('_');
                if (cut <= 0) continue;

                string animation = name.Substring(0, cut);
                if (!animations.TryGetValue(animation, out var frames))
                {
                    frames = new List<string>();
                    animations[animation] = frames;
                }
                // Frames are appended in the order the parsed map yields its keys, with no sorting
                // by the number after the underscore.
                frames.Add(name);
            }
            return animations;
        }

        /// <summary>
        /// sprite_atlas.json에서 SpriteRegion 사전 로드
        /// JSON 파일 경로는 Assets/GaldaLin/Data/sprite_atlas.json
        /// </summary>
        public static Dictionary<string, SpriteRegion> LoadSpriteAtlas()
        {
            // A relative path, resolved against the process's current directory rather than the
            // executable's folder.
            string atlasPath = "Assets/GaldaLin/Data/sprite_atlas.json";

            if (!File.Exists(atlasPath))
            {
                System.Diagnostics.Debug.WriteLine($"Sprite atlas file not found: {atlasPath}");
                return new Dictionary<string, SpriteRegion>();
            }

            return ParseSpriteAtlas(atlasPath);
        }
    }
}
