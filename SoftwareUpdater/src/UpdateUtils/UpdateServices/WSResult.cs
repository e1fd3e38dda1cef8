namespace UpdateUtils.UpdateServices
{
    /// <summary>
    /// Result of a call to the update service: its outcome and the data it returned.
    /// </summary>
    public class WSResult
    {
        public ServiceResultCode ResultCode { get; set; }
        public byte[] BufferData { get; set; }
    }
}
