/*
 * Round-trips ConfigManager settings through the DB2 config table. Values are saved, changed in
 * memory, then reloaded. A flags enum is stored as its comma-joined names, such as "RS232A,
 * DIN_B". The second test shows that EnsureDefaults keeps a value already stored and fills keys
 * that are absent.
 */
using AccessConfig.Data;
using HMITicket.Business;

namespace HMITicket.Tests;

public class SettingsTests
{
    [Fact]
    public void SettingsAreSavedAndLoadedBackThroughDB2()
    {
        TestDb.Reset();
        ConfigManager.EnsureDefaults();
        ConfigManager.Instance.REL3_ReaderActivation = ReaderActivation.RS232A | ReaderActivation.DIN_B;
        ConfigManager.Instance.IN1_Type = InType.PHOTOCELL;
        ConfigManager.Instance.REL1_OnTime = 7;
        ConfigManager.Save();

        // These changes are never saved, so Load has to bring back the values written by Save for
        // the asserts to pass.
        ConfigManager.Instance.REL3_ReaderActivation = ReaderActivation.WIEGAND_A;
        ConfigManager.Instance.IN1_Type = InType.REX;
        ConfigManager.Instance.REL1_OnTime = 20;
        ConfigManager.Load();

        Assert.Equal("RS232A, DIN_B", new DB2().GetConfig("REL3_ReaderActivation"));
        Assert.Equal(ReaderActivation.RS232A | ReaderActivation.DIN_B, ConfigManager.Instance.REL3_ReaderActivation);
        Assert.Equal(InType.PHOTOCELL, ConfigManager.Instance.IN1_Type);
        Assert.Equal(7, ConfigManager.Instance.REL1_OnTime);
    }

    [Fact]
    public void EnsureDefaultsKeepsAStoredValue()
    {
        TestDb.Reset();
        new DB2().SaveConfig("READER_TimeBetweenCards", "900", false);

        ConfigManager.EnsureDefaults();
        ConfigManager.Load();

        Assert.Equal(900, ConfigManager.Instance.READER_TimeBetweenCards);
        // Server was not stored before EnsureDefaults, so this value must come from the defaults
        // it writes.
        Assert.Equal("https://portal.example/", new DB2().GetConfig("Server"));
    }
}
