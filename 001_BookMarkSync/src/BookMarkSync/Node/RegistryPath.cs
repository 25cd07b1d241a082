namespace BookMarkSync.Node
{
    /// <summary>
    /// A registry value: the hive's name (HKEY_CURRENT_USER or HKCU, ...), the key's path, the
    /// value's name, its type (REG_DWORD or REG_SZ) and its data as a string.
    /// </summary>
    public class RegistryPath
    {
        public string RootKey { get; set; }
        public string Path { get; set; }
        public string ValueName { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }

        public RegistryPath Copy()
        {
            return (RegistryPath)MemberwiseClone();
        }
    }
}
