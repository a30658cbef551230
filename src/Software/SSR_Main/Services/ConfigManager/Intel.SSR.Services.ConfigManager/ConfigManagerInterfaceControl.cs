namespace Intel.SSR.Services.ConfigManager
{
    /// <summary>
    /// Gives the interfaces of the configuration manager.
    /// </summary>
    public static class ConfigManagerInterfaceControl
    {
        public static IConfigManager GetXmlInterface()
        {
            // Gives a new reader on each call; XmlConfigManager holds no state.
            return new XmlConfigManager();
        }
    }
}
