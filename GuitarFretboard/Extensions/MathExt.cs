/*
 * Variadic Max and Min helpers for int, double and float, each delegating to LINQ.
 */
namespace GuitarFretboard.Extensions;
static class MathExt
{
    /// <summary>
    /// Calling any overload with no arguments passes an empty array, and LINQ then throws
    /// InvalidOperationException.
    /// </summary>
    public static int Max(params int[] values)
        => values.Max();
    public static double Max(params double[] values)
        => values.Max();
    public static float Max(params float[] values)
        => values.Max();
    public static int Min(params int[] values)
        => values.Min();
    public static double Min(params double[] values)
        => values.Min();
    public static float Min(params float[] values)
        => values.Min();
}
