namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// The debug interfaces to the target.
    /// </summary>
    public enum HostInterfaceType
    {
        /// <summary>
        /// ThumbKing is zero, so it is the value of any unset field.
        /// </summary>
        ThumbKing,
        XDP,
        OSInfo
    }
}
