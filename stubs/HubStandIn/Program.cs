// Console of the hub stand-in: see Hub.cs. Arguments: PORT [CARD,CARD,...] [PANEL_COUNT].
using HubStandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
string[] cards = args.Length > 1 ? args[1].Split(',', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
int panelCount = args.Length > 2 ? int.Parse(args[2]) : 0;

using Hub hub = new(port, cards, panelCount);
Console.WriteLine($"HardwareHub on http://127.0.0.1:{port}/ with {cards.Length} granted cards");
Console.WriteLine("Type: open N (OpenDoor on every connected terminal)");

string? line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 2 && words[0] == "open" && int.TryParse(words[1], out int barrier))
        hub.OpenDoor(barrier);
}
Thread.Sleep(Timeout.Infinite);
