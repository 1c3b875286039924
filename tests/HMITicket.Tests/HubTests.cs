/*
 * Checks the program's hub link through the shared Terminal fixture. One test sends a door command
 * and checks its confirmation. The other points CommManager at a port with no hub, expects calls
 * to be refused, then starts a hub there and waits for the retry to connect. Its finally block
 * restores the fixture's server address and re-initialises, so later tests in the collection still
 * reach the fixture's hub.
 */
using HMITicket.Business;

namespace HMITicket.Tests;

[Collection("terminal")]
public class HubTests
{
    private readonly Terminal _terminal;

    public HubTests(Terminal terminal)
    {
        _terminal = terminal;
        // Drops board frames and hub calls left by earlier tests, so TakeCall sees only this
        // test's calls.
        _terminal.Clear();
    }

    [Fact]
    public void OpenDoorIsConfirmedOk()
    {
        _terminal.Hub.OpenDoor(1);

        Assert.Equal("OpenDoorResponse [{\"Ok\":true,\"Message\":null}]", Terminal.TakeCall(_terminal.Hub, "OpenDoorResponse"));
    }

    [Fact]
    public async Task WithoutTheHubCallsAreRefusedUntilTheRetryConnects()
    {
        int port = Terminal.FreePort();
        ConfigManager.Instance.Server = $"http://127.0.0.1:{port}/";
        try
        {
            await CommManager.InitAsync();
            Assert.False(await CommManager.SendAccessRequest(TipoLeituraCartoes.CARTAO_DEC, "0A0B0C0D", AcessoTipos.Entrada));
            Assert.Equal(-1, await CommManager.GetFreeSpotCount());

            var (hub, _) = Terminal.StartHub(port);
            using (hub)
            {
                int count = -1;
                // Polls once a second for up to 30 s, while the count is still -1. Once the retry
                // connects, the count becomes 3, the panel count Terminal.StartHub gives every
                // hub.
                for (int i = 0; i < 30 && count == -1; i++)
                {
                    await Task.Delay(1000);
                    count = await CommManager.GetFreeSpotCount();
                }
                Assert.Equal(3, count);
                Assert.True(await CommManager.SendAccessRequest(TipoLeituraCartoes.CARTAO_DEC, "0A0B0C0D", AcessoTipos.Entrada));
            }
        }
        finally
        {
            // Runs even when an assert fails, so the shared CommManager is never left pointing at
            // a stopped hub.
            ConfigManager.Instance.Server = _terminal.HubUrl;
            await CommManager.InitAsync();
        }
    }
}
