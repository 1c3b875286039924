// Stand-in for the terminal's I/O board (a device this machine lacks): a pseudo-terminal whose
// path the program's Serial setting takes. It answers every request frame with a reply of the
// same type and sequence number and result 0, prints what it was asked, and sends the board's
// async card and input frames when told to.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;

namespace BoardStandIn;

public class Board
{
    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern int read(int fd, byte[] buffer, int count);
    [DllImport("libc", SetLastError = true)] private static extern int write(int fd, byte[] buffer, int count);

    private const int O_RDWR = 2, O_NOCTTY = 0x100;

    private readonly int _master;
    private int _seq;

    /// <summary>The terminal the program opens as its serial port.</summary>
    public string Path { get; }

    /// <summary>Every request frame received, as its text between '$' and '#'.</summary>
    public BlockingCollection<string> Requests { get; } = new();

    public Board()
    {
        _master = posix_openpt(O_RDWR | O_NOCTTY);
        if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            throw new IOException("No pseudo-terminal: error " + Marshal.GetLastWin32Error());
        Path = Marshal.PtrToStringAnsi(ptsname(_master))!;
        // Holding the other side open keeps the terminal readable before the program opens it
        // and after it closes it.
        open(Path, O_RDWR | O_NOCTTY);
        new Thread(Read) { IsBackground = true }.Start();
    }

    /// <summary>A card read on a reader (TokenOrigin number), its text sent as hex.</summary>
    public void Card(int origin, string token)
    {
        Send($"$0,100,{_seq++},15,{origin},{Convert.ToHexString(Encoding.ASCII.GetBytes(token))}#");
    }

    /// <summary>A digital input (0 or 1) changing to a state (0 or 1).</summary>
    public void Input(int input, int state)
    {
        Send($"$0,100,{_seq++},23,{input},{state}#");
    }

    /// <summary>Sends the text as it stands, then a line end.</summary>
    public void Send(string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text + "\r\n");
        write(_master, bytes, bytes.Length);
    }

    private void Read()
    {
        byte[] buffer = new byte[256];
        StringBuilder frame = new();
        bool inFrame = false;
        int n;
        while ((n = read(_master, buffer, buffer.Length)) > 0)
        {
            foreach (char c in Encoding.ASCII.GetString(buffer, 0, n))
            {
                if (c == '$')
                {
                    inFrame = true;
                    frame.Clear();
                }
                else if (c == '#' && inFrame)
                {
                    inFrame = false;
                    Answer(frame.ToString());
                }
                else if (inFrame)
                    frame.Append(c);
            }
        }
    }

    private void Answer(string frame)
    {
        string[] fields = frame.Split(',');
        if (fields.Length < 3)
            return;
        if (fields[1] == "16" && fields.Length >= 5)
            Console.WriteLine($"board: relay {fields[3]} -> {fields[4]} for {(fields.Length > 5 ? fields[5] : "0")}");
        else
            Console.WriteLine("board: request " + frame);
        Requests.Add(frame);
        Send($"$0,{fields[1]},{fields[2]},0#");
    }
}
