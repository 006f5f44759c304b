using System;
using System.Runtime.CompilerServices;
namespace RenviRa.GaldaLin.Helpers
{
public static partial class BingoBoardLayouts
{
public const int Rows = 5;
public const int Columns = 5;
/// <summary>
/// Built once on first use of the class; GetLayouts and GetAllLayouts hand out this same array, so
/// a caller writing into it changes the layouts for every later reader.
/// </summary>
private static readonly int[,] Layouts = CreateLayouts();
private static Delegate[] LayoutAccessors;
private static Delegate[] ExtraAccessors;
private static Delegate[] HelperAccessors;

public static int[,] GetLayouts() => Layouts;
/// <summary>
/// Dimension must be 0 or 1 for a two-dimensional layout array; any other value throws.
/// </summary>
public static int GetArrayLength(Array array, int dimension) => array.GetLength(dimension);
private static void InitLayoutAccessors()
{
LayoutAccessors = new Delegate[]
{
(Func<int[,]>)GetLayouts,
(Func<Array, int, int>)GetArrayLength,
};
}
public static int GetCount() => Count;
public static int[,] GetAllLayouts() => Layouts;
public static void RunHelpers() => InitAccessors();
public static void EnsureLayoutAccessors() => InitLayoutAccessors();
/// <summary>
/// Cells start at zero; negative rows or columns throw.
/// </summary>
public static object CreateGrid(int rows, int columns) => new int[rows, columns];
public static void InitializeArray(Array array, RuntimeFieldHandle field) => RuntimeHelpers.InitializeArray(array, field);
private static void InitHelperAccessors()
{
HelperAccessors = new Delegate[]
{
(Action)RunHelpers,
(Action)EnsureLayoutAccessors,
(Func<int, int, object>)CreateGrid,
(Action<Array, RuntimeFieldHandle>)InitializeArray,
};
}
/// <summary>
/// Fixed cards, the same on every run: column c of each card holds five distinct numbers from
/// 15c+1 to 15c+15. Row r of card k takes step 2^k, which is coprime to 15, so no column repeats.
/// </summary>
public const int Count = 4;
private static int[,] CreateLayouts()
{
int[,] layouts = (int[,])CreateGrid(Count, Rows * Columns);
for (int card = 0; card < Count; card++)
for (int row = 0; row < Rows; row++)
for (int column = 0; column < Columns; column++)
layouts[card, row * Columns + column] = 15 * column + 1 + (row * (1 << card) + 4 * card + 3 * column) % 15;
return layouts;
}
/// <summary>
/// Reached only through RunHelpers; builds the accessor tables.
/// </summary>
private static void InitAccessors()
{
InitLayoutAccessors();
InitHelperAccessors();
}
}
}
