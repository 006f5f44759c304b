/*
 * Builds five reel maps, one per BINGO column, the first time the class is used, plus two short
 * lists of blur frame names. Each map links a column number to a symbol code, and the builders
 * route every insert through the small public helpers further down. Callers then get copies of a
 * reel, a random blur frame for a reel index, or the glow form of a code. The Delegate arrays stay
 * null until their matching Init method runs. Each Init method then fills its array with typed
 * references to the helpers.
 */
using System;
using System.Collections.Generic;
namespace RenviRa.GaldaLin.Helpers
{
public static partial class BingoReelConfig
{
/// <summary>
/// Static initializers run in text order, so the reels are built before the blur arrays. The array
/// index is the reel number used by GetReelSymbols and GetRandomBlurFrame.
/// </summary>
private static readonly Dictionary<int, string>[] ReelMaps = CreateNumberReels();
private static readonly string[] NumberReelBlurs = CreateAdjacentNumberReelBlurs();
private static readonly string[] LastReelBlurs = CreateAdjacentLastReelBlurs();
/// <summary>
/// This single Random instance is shared by every call to GetRandomBlurFrame.
/// </summary>
private static readonly Random Rng = new Random();
private static Delegate[] ReelBuilderAccessors;
private static Delegate[] LastReelBuilderAccessors;
private static Delegate[] StringAccessors;
private static Delegate[] ReelAccessors;
private static Delegate[] ReelCopyAccessors;
private static Delegate[] EntryAccessors;

public static Dictionary<int, string> NewReel() => new Dictionary<int, string>();
public static string FormatValue(string format, object value) => string.Format(format, value);
/// <summary>
/// Dictionary.Add throws on a duplicate key, so a number can appear only once in a reel.
/// </summary>
public static void AddEntry(Dictionary<int, string> reel, int key, string value) => reel.Add(key, value);
private static void InitReelBuilderAccessors()
{
// Entries are stored in a fixed order, and each is wrapped as a specific delegate type. Anything
// reading an entry must cast it back to that same type at that same index.
ReelBuilderAccessors = new Delegate[]
{
(Func<Dictionary<int, string>>)NewReel,
(Func<string, object, string>)FormatValue,
(Action<Dictionary<int, string>, int, string>)AddEntry,
};
}
public static Dictionary<int, string> NewLastReel() => new Dictionary<int, string>();
public static void AddLastReelEntry(Dictionary<int, string> reel, int key, string value) => reel.Add(key, value);
private static void InitLastReelBuilderAccessors()
{
LastReelBuilderAccessors = new Delegate[]
{
(Func<Dictionary<int, string>>)NewLastReel,
(Action<Dictionary<int, string>, int, string>)AddLastReelEntry,
};
}
public static bool IsNullOrEmpty(string value) => string.IsNullOrEmpty(value);
public static int LastIndexOf(string value, char character) => value.LastIndexOf(character);
public static string Substring(string value, int start, int length) => value.Substring(start, length);
public static string SubstringFrom(string value, int start) => value.Substring(start);
public static string Concat(string first, string second, string third) => first + second + third;
private static void InitStringAccessors()
{
StringAccessors = new Delegate[]
{
(Func<string, bool>)IsNullOrEmpty,
(Func<string, char, int>)LastIndexOf,
(Func<string, int, int, string>)Substring,
(Func<string, int, string>)SubstringFrom,
(Func<string, string, string, string>)Concat,
};
}
public static Dictionary<int, string>[] GetReelMaps() => ReelMaps;
public static string[] GetNumberReelBlurs() => NumberReelBlurs;
public static string[] GetLastReelBlurs() => LastReelBlurs;
public static Random GetRandom() => Rng;
public static int NextValue(Random random, int max) => random.Next(max);
private static void InitReelAccessors()
{
ReelAccessors = new Delegate[]
{
(Func<Dictionary<int, string>[]>)GetReelMaps,
(Func<string[]>)GetNumberReelBlurs,
(Func<string[]>)GetLastReelBlurs,
(Func<Random>)GetRandom,
(Func<Random, int, int>)NextValue,
};
}
public static Dictionary<int, string>[] GetAllReelMaps() => ReelMaps;
public static ArgumentOutOfRangeException CreateOutOfRange(string paramName) => new ArgumentOutOfRangeException(paramName);
public static Dictionary<int, string> CopyReel(IDictionary<int, string> reel) => new Dictionary<int, string>(reel);
private static void InitReelCopyAccessors()
{
ReelCopyAccessors = new Delegate[]
{
(Func<Dictionary<int, string>[]>)GetAllReelMaps,
(Func<string, ArgumentOutOfRangeException>)CreateOutOfRange,
(Func<IDictionary<int, string>, Dictionary<int, string>>)CopyReel,
};
}
public static void EnsureReelCopyAccessors() => InitReelCopyAccessors();
public static void EnsureReelAccessors() => InitReelAccessors();
public static void EnsureStringAccessors() => InitStringAccessors();
public static void EnsureLastReelBuilderAccessors() => InitLastReelBuilderAccessors();
public static void EnsureReelBuilderAccessors() => InitReelBuilderAccessors();
public static Dictionary<int, string> BuildNumberReel(string value) => CreateNumberReel(value);
public static Dictionary<int, string> BuildLastReel() => CreateLastReel();
public static Random NewRandom() => new Random();
/// <summary>
/// Its first five entries are the Ensure methods, which fill the other tables when they are
/// invoked.
/// </summary>
private static void InitEntryAccessors()
{
EntryAccessors = new Delegate[]
{
(Action)EnsureReelCopyAccessors,
(Action)EnsureReelAccessors,
(Action)EnsureStringAccessors,
(Action)EnsureLastReelBuilderAccessors,
(Action)EnsureReelBuilderAccessors,
(Func<string, Dictionary<int, string>>)BuildNumberReel,
(Func<Dictionary<int, string>>)BuildLastReel,
(Func<Random>)NewRandom,
};
}
/// <summary>
/// Column letters; reel i shows column i, numbers 15i+1 to 15i+15. The O column is the last reel.
/// </summary>
private const string ColumnLetters = "BINGO";
/// <summary>
/// Reels 0 to 3 are number reels and reel 4 is the last reel, each mapping number to symbol code.
/// </summary>
private static Dictionary<int, string>[] CreateNumberReels()
{
var reels = new Dictionary<int, string>[ColumnLetters.Length];
// The loop stops one short of the end so that the O slot is left for CreateLastReel. With five
// letters, i runs from 0 to 3.
for (int i = 0; i < reels.Length - 1; i++)
reels[i] = CreateNumberReel(ColumnLetters[i].ToString());
reels[reels.Length - 1] = CreateLastReel();
return reels;
}
/// <summary>
/// The column's codes are the letter and the number, for example "B_7".
/// </summary>
private static Dictionary<int, string> CreateNumberReel(string letter)
{
var reel = NewReel();
// For "N", IndexOf gives 2, so first is 31 and the reel holds keys 31 to 45 with codes "N_31" to
// "N_45". A letter missing from ColumnLetters gives -1, so the keys would run from -14 to 0.
int first = ColumnLetters.IndexOf(letter) * 15 + 1;
for (int number = first; number < first + 15; number++)
AddEntry(reel, number, FormatValue(letter + "_{0}", number));
return reel;
}
private static Dictionary<int, string> CreateLastReel()
{
var reel = NewLastReel();
// The bounds 61 to 75 equal 15*4+1 to 15*4+15, which is the range a number reel at index 4 would
// get.
for (int number = 61; number <= 75; number++)
AddLastReelEntry(reel, number, FormatValue("O_{0}", number));
return reel;
}
/// <summary>
/// Strips of blurred adjacent symbols shown while a reel spins; the number reels share theirs.
/// </summary>
private static string[] CreateAdjacentNumberReelBlurs() => new[] { "blur_1", "blur_2", "blur_3" };
private static string[] CreateAdjacentLastReelBlurs() => new[] { "O_blur_1", "O_blur_2", "O_blur_3" };
/// <summary>
/// Throws for an index outside the reels; the copy leaves the shared maps untouched.
/// </summary>
public static Dictionary<int, string> GetReelSymbols(int reelIndex)
{
Dictionary<int, string>[] reels = GetAllReelMaps();
// With five reels, the valid indexes are 0 to 4.
if (reelIndex < 0 || reelIndex >= reels.Length)
throw CreateOutOfRange(nameof(reelIndex));
return CopyReel(reels[reelIndex]);
}
public static string GetRandomBlurFrame(int reelIndex)
{
// Only the final index selects the O strips. Any other value, including a negative index or one
// past the end, uses the number-reel strips and does not throw.
string[] blurs = reelIndex == ReelMaps.Length - 1 ? LastReelBlurs : NumberReelBlurs;
// With three strips, Next(3) returns 0, 1 or 2, so each frame is equally likely.
return blurs[NextValue(Rng, blurs.Length)];
}
/// <summary>
/// Puts "_glow" before the last underscore, so "B_7" becomes "B_glow_7". A code without an
/// underscore throws in Substring.
/// </summary>
public static string GetGlowFrame(string code)
{
// Null or empty input is returned unchanged.
if (IsNullOrEmpty(code)) return code;
// For "O_blur_1" the last underscore is at index 6, so the result is "O_blur" + "_glow" + "_1",
// which is "O_blur_glow_1".
int split = LastIndexOf(code, '_');
return Concat(Substring(code, 0, split), "_glow", SubstringFrom(code, split));
}
}
}
