namespace Intel.SSR.Hardware.EEproms
{
    /// <summary>
    /// Factory of the EEproms types.
    /// </summary>
    public class Factory<T> : Intel.SSR.Common.Templates.Factory<T>
    {
    }
}
