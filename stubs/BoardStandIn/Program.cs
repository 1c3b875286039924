// Console of the I/O board stand-in: see Board.cs.
using BoardStandIn;

Board board = new();
Console.WriteLine($"Board on {board.Path}");
Console.WriteLine("Type: card ORIGIN TEXT (0 Wiegand A, 1 Wiegand B, 2 RS232 A, 3 RS232 B), input N STATE, or any text to send as it stands.");

string? line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 3 && words[0] == "card" && int.TryParse(words[1], out int origin))
        board.Card(origin, words[2]);
    else if (words.Length == 3 && words[0] == "input" && int.TryParse(words[1], out int input) && int.TryParse(words[2], out int state))
        board.Input(input, state);
    else
        board.Send(line);
}
// Stays up when its input ends, as a board would.
Thread.Sleep(Timeout.Infinite);
