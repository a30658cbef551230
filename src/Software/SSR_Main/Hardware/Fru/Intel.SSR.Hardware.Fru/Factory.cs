namespace Intel.SSR.Hardware.Fru
{
    /// <summary>
    /// Factory of the Fru types.
    /// </summary>
    public class Factory<T> : Intel.SSR.Common.Templates.Factory<T>
    {
    }
}
