namespace AccessConfig.Data;

/// <summary>
/// One setting of ConfigManager, stored as text under its property name.
/// </summary>
public class Config
{
    public string Name { get; set; }
    public string Value { get; set; }
}
