/// <summary>
/// Holds one static helper, Identity, which returns its integer argument unchanged.
/// </summary>
internal class Module
{
	public static int Identity(int value)
    {
        return value;
    }
}
