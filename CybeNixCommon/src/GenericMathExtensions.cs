using System;
using CybeNix.Common;

/// <summary>
/// Inspired by:
/// http://stackoverflow.com/questions/32664/is-there-a-constraint-that-restricts-my-generic-method-to-numeric-types
/// </summary>
internal static class GenericMathExtensions
{
    #region Methods

    /// <summary>
    /// Extension Method:
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <param name="_value"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T1 Add<T1>(this T1 _value, T1 value) where T1 : struct
    {
        // T1 must be a type that GenericMathProvider supports. The result is cast back, as byte
        // and short arithmetic gives int.
        return (T1)GenericMathProvider.Add(_value, value);
    }

    /// <summary>
    /// Extension Method:
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <param name="_value"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T1 Subtract<T1>(this T1 _value, T1 value) where T1 : struct
    {
        return (T1)GenericMathProvider.Subtract(_value, value);
    }

    /// <summary>
    /// Extension Method:
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_value"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T Multiply<T>(this T _value, T value) where T : struct
    {
        return (T)GenericMathProvider.Multiply(_value, value);
    }

    /// <summary>
    /// Extension Method:
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <param name="_value"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static T1 Divide<T1>(this T1 _value, T1 value) where T1 : struct
    {
        // Integer types follow the integer division rules of GenericMathProvider, including any
        // divide-by-zero behaviour.
        return (T1)GenericMathProvider.Divide(_value, value);
    }

    /// <summary>
    /// Comparer Method:
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static int CompareTo<T1>(this T1 x, object y)
    {
        // The dynamic cast on y defers overload resolution to runtime. A y whose runtime type has
        // no matching overload fails at runtime, not at compile time.
        return GenericMathProvider.CompareTo(x, (dynamic)y);
    }
    #endregion
}
