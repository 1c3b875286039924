/*
 * Checks CaravanasEncrypt: text encrypted with a password differs from the original and comes back
 * only with that same password.
 */
using HMITicket.Business;

namespace HMITicket.Tests;

public class EncryptionTests
{
    [Fact]
    public void CardDataRoundTripsWithItsPassword()
    {
        string cipher = CaravanasEncrypt.Encrypt("17", "card 0042;valid");

        Assert.NotEqual("card 0042;valid", cipher);
        Assert.Equal("card 0042;valid", CaravanasEncrypt.Decrypt("17", cipher));
    }

    [Fact]
    public void AnotherPasswordDoesNotGiveTheData()
    {
        string cipher = CaravanasEncrypt.Encrypt("17", "card 0042;valid");

        Assert.NotEqual("card 0042;valid", CaravanasEncrypt.Decrypt("18", cipher));
    }
}
