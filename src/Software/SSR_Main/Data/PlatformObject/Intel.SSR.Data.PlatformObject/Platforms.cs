namespace Intel.SSR.Data.PlatformObject
{
    /// <summary>
    /// The platform types.
    /// </summary>
    public enum Platforms
    {
        /// <summary>
        /// MSFF is zero, so it is the value of any unset field.
        /// </summary>
        MSFF,
        BxtVV,
        Karkom,
        MiniPort80_smbus,
        BXT_P,
        MiniDVP_CNL,
        Icl
    }
}
