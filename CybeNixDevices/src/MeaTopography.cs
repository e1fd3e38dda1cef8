namespace CybeNix.Devices
{
    /// <summary>
    /// How the electrodes of a MEA system are laid out: a full Grid known from the system, or
    /// Independent, where the layout must be stored with the chip.
    /// </summary>
    public enum MeaTopography
    {
        Grid,
        Independent,
    }
}
