/*
 * Static helpers that expose boolean operators, long and double arithmetic, and throwing as
 * ordinary method calls.
 */
using System;

public static class L
{
    // Logical helpers
    public static bool or(bool left, bool right)
    {
        return left || right;
    }
    public static bool and(bool left, bool right)
    {
        return left && right;
    }

    // Syntactic sugar
    public static T throwA<T>(string message = "Exception thrown")
    {
        // The generic return type lets a call stand wherever a T is expected, such as a
        // conditional branch, although it always throws.
        throw new SystemException(message);
    }

    public static long plus(long left, long right)
    {
        return left + right;
    }
    public static long multiply(long left, long right)
    {
        return left * right;
    }

    public static double plus(double left, double right)
    {
        return left + right;
    }
    public static double multiply(double left, double right)
    {
        return left * right;
    }
}
