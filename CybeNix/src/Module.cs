/// <summary>
/// Module helpers.
/// </summary>
internal class Module {
    /// <summary>
    /// Returns the given value unchanged.
    /// </summary>
    /// <param name="e">The value.</param>
    /// <returns>The same value.</returns>
    public static int Identity(int e) {
        // Any int, including zero, negatives and int.MinValue, passes through unchecked.
        return e;
    }
}
