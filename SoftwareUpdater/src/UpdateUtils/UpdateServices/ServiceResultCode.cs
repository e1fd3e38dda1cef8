namespace UpdateUtils.UpdateServices
{
    /// <summary>
    /// Outcome of a call to the update service.
    /// </summary>
    public enum ServiceResultCode
    {
        ok,
        error
    }
}
