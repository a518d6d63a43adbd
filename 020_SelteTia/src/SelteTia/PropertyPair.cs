namespace SelteTia
{
    /// <summary>
    /// Plain name and value pair. Neither string is checked, so either may be null.
    /// </summary>
    class PropertyPair
    {
        public string Name;
        public string Value;
        
        public PropertyPair(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
