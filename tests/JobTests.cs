/*
 * Runs the built program as a separate mono process against a Python stub printer on a loopback
 * port, then checks the service operations the stub logs to printer.log and the bytes it writes to
 * 1.prn. Each test gets its own temporary directory, which holds command.xml, the data file
 * S1_row.data and the flag S1_close.flag, and is also the program's working directory. The
 * constructor picks the port and writes the command file. StartPrinter has to run before Start so
 * that the stub is already listening, and Dispose kills the stub and removes the directory. The
 * last test calls Program's methods in process instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Each job as the front end runs it: RalveVex.exe under mono, against stubs/printer.py on 127.0.0.1.
public class JobTests : IDisposable
{
    /// <summary>
    /// {0} takes the port. Some attribute names differ from the contract fields: Media feeds
    /// MediaId, FoldProgram feeds FoldingPresetId and JobCopyCount feeds JobSetCount, as the
    /// StartJob and StartPage log assertions show. SessionId S1 is the prefix of the data and flag
    /// file names.
    /// </summary>
    const string Command = "<Command ip=\"127.0.0.1\" port=\"{0}\" Collate=\"true\" JobCopyCount=\"2\" JobDisplayName=\"job\" UserName=\"me\" PageDisplayName=\"page\" PageCopyCount=\"3\" Media=\"4\" ExitTray=\"5\" FoldProgram=\"6\" PrintMode=\"7\" ImageDataFormat=\"8\" ImageHorizontalPixelCount=\"9\" ImageVerticalPixelCount=\"10\" ImageHorizontalResolution=\"11\" ImageVerticalResolution=\"12\" ImageCompression=\"13\" SessionId=\"S1\"/>";
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own directory.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "ralvevex-" + Guid.NewGuid());
    readonly int port;
    Process printer;

    public JobTests()
    {
        Directory.CreateDirectory(dir);
        // Binding to port 0 lets the OS pick a free port, and stopping the listener at once leaves
        // that number for the stub to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        File.WriteAllText(Path.Combine(dir, "command.xml"), string.Format(Command, port));
    }

    public void Dispose()
    {
        if (printer != null)
        {
            printer.Kill();
        }
        Directory.Delete(dir, true);
    }

    void StartPrinter()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Climbs from the test output directory until a folder containing stubs/printer.py is
        // found.
        while (!File.Exists(Path.Combine(root, "stubs", "printer.py")))
        {
            // The trailing slash is trimmed because GetDirectoryName of a path ending in '/'
            // returns that same directory, and the loop would then not move up.
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        }
        printer = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/stubs/printer.py\" {1} \"{2}\"", root, port, dir)) { UseShellExecute = false });
        // Tries a TCP connect every 100 ms. Once tries reaches 100 the filter no longer catches
        // the exception, so a stub that never listens fails the test after about 10 s.
        for (int tries = 0; ; tries++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return;
            }
            catch (SocketException) when (tries < 100)
            {
                Thread.Sleep(100);
            }
        }
    }

    Process Start(string commandFile = "command.xml")
    {
        // Runs the assembly that holds RalveVex.Program under mono, passing the command file's
        // full path.
        var info = new ProcessStartInfo("mono", string.Format("\"{0}\" -CommandFile \"{1}\"", typeof(RalveVex.Program).Assembly.Location, Path.Combine(dir, commandFile)));
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.WorkingDirectory = dir;
        return Process.Start(info);
    }

    static string Finish(Process program)
    {
        // Stdout is read to the end before waiting, so the child cannot block on a full pipe.
        // ReadToEnd returns once the program closes its output.
        string output = program.StandardOutput.ReadToEnd();
        Assert.True(program.WaitForExit(60000));
        return output;
    }

    string[] Calls()
    {
        return File.ReadAllLines(Path.Combine(dir, "printer.log"));
    }

    string[] Operations()
    {
        // Keeps the first word of each log line, so "SendData Key=1 length=100000 ..." becomes
        // "SendData".
        return Calls().Select(call => call.Split(' ')[0]).ToArray();
    }

    // Gives the program up to 30 s to reach what the test waits for
    static void WaitFor(Func<bool> reached)
    {
        for (int i = 0; i < 300 && !reached(); i++)
        {
            Thread.Sleep(100);
        }
    }

    // The CPU time that Linux counted for a process, in its clock ticks (100 a second)
    static long CpuTicks(Process program)
    {
        // Splitting after ')' skips the command name, which may contain spaces. The rest starts
        // with a space, so index 0 is empty and index k is stat field k+2. That makes 12 and 13
        // fields 14 and 15, user and system time.
        string[] stat = File.ReadAllText("/proc/" + program.Id + "/stat").Split(')')[1].Split(' ');
        return long.Parse(stat[12]) + long.Parse(stat[13]);
    }

    byte[] WriteData(int length, string marker)
    {
        var data = new byte[length];
        // Seeding with the length makes the bytes repeatable. The marker goes into the file but is
        // not returned, so comparing 1.prn with the result also checks that the marker is not
        // printed.
        new Random(length).NextBytes(data);
        File.WriteAllBytes(Path.Combine(dir, "S1_row.data"), data.Concat(Encoding.ASCII.GetBytes(marker)).ToArray());
        return data;
    }

    [Fact]
    public void PrintsAPageUntilTheCloseFlag()
    {
        StartPrinter();
        Process program = Start();
        // The data is written only after StartPage, so the program is already waiting for the file
        // when it appears.
        WaitFor(() => File.Exists(Path.Combine(dir, "printer.log")) && Operations().Contains("StartPage"));
        Thread.Sleep(500);
        byte[] data = WriteData(250000, "");
        string prn = Path.Combine(dir, "1.prn");
        WaitFor(() => File.Exists(prn) && new FileInfo(prn).Length == data.Length);
        long busy = CpuTicks(program);
        Thread.Sleep(2000);
        // Over 2 s of wall time, 100 ticks is 1 s of CPU, so the limit means under half a core
        // spent while idle.
        Assert.True(CpuTicks(program) - busy < 100, "waits for more data without spinning");
        File.WriteAllText(Path.Combine(dir, "S1_close.flag"), "");
        Finish(program);

        // The 250000 bytes go out as 100000, 100000 and 50000 byte chunks, numbered from 0.
        Assert.Equal(new[] { "Connect", "StartJob", "StartPage", "SendData", "SendData", "SendData", "FinishPage", "FinishJob", "Disconnect" }, Operations());
        string[] calls = Calls();
        Assert.Contains("Collate=true JobDisplayName=job JobSetCount=2 ", calls[1]);
        Assert.Equal("StartPage Key=1 ExitTray=5 FoldingPresetId=6 ImageCompression=13 ImageDataFormat=8 ImageHorizontalPixelCount=9 ImageHorizontalResolution=11 ImageVerticalPixelCount=10 ImageVerticalResolution=12 MediaId=4 PageCopyCount=3 PageDisplayName=page PrintMode=7", calls[2]);
        Assert.Equal("SendData Key=1 length=100000 sequenceNumber=0 endFlag=false", calls[3]);
        Assert.Equal("SendData Key=1 length=100000 sequenceNumber=1 endFlag=false", calls[4]);
        Assert.Equal("SendData Key=1 length=50000 sequenceNumber=2 endFlag=false", calls[5]);
        // lineCount 10 is the same as ImageVerticalPixelCount in the command file.
        Assert.Equal("FinishPage Key=1 lineCount=10", calls[6]);
        Assert.Equal(data, File.ReadAllBytes(prn));
    }

    [Fact]
    public void ResetPrinterEndsThePageWithoutTheCloseFlag()
    {
        StartPrinter();
        byte[] data = WriteData(150000, "ResetPrinter");
        Finish(Start());

        Assert.Equal(new[] { "Connect", "StartJob", "StartPage", "SendData", "SendData", "FinishPage", "FinishJob", "Disconnect" }, Operations());
        string[] calls = Calls();
        Assert.Equal("SendData Key=1 length=100000 sequenceNumber=0 endFlag=false", calls[3]);
        // With no close flag, the ResetPrinter marker ends the page, and the last chunk carries
        // endFlag=true.
        Assert.Equal("SendData Key=1 length=50000 sequenceNumber=1 endFlag=true", calls[4]);
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "1.prn")));
    }

    [Fact]
    public void ResetPrinterAbortAbortsTheJob()
    {
        StartPrinter();
        WriteData(1000, "ResetPrinterAbort");
        Finish(Start());

        // With ResetPrinterAbort, the job is aborted after the flagged chunk, and neither
        // FinishPage nor FinishJob is sent.
        Assert.Equal(new[] { "Connect", "StartJob", "StartPage", "SendData", "AbortJob", "Disconnect" }, Operations());
        Assert.Equal("SendData Key=1 length=1000 sequenceNumber=0 endFlag=true", Calls()[3]);
    }

    [Fact]
    public void AMissingCommandFileIsReported()
    {
        StartPrinter();
        Assert.Contains("Error load xml file", Finish(Start("missing.xml")));
        // No log exists because the program never connects.
        Assert.False(File.Exists(Path.Combine(dir, "printer.log")));
    }

    [Fact]
    public void NoPrinterEndsAfterTheFailedConnect()
    {
        // On Linux a backslash is an ordinary filename character, so "C:\temp" is one entry inside
        // dir, the working directory, and the log read below is another entry beside it.
        Directory.CreateDirectory(Path.Combine(dir, "C:\\temp"));
        Process program = Start();
        Finish(program);

        // The program exits with 0 even though the connect failed.
        Assert.Equal(0, program.ExitCode);
        string log = File.ReadAllText(Path.Combine(dir, "C:\\temp\\logksyatem.log"));
        Assert.Contains("Connect ex=System.ServiceModel.EndpointNotFoundException", log);
        Assert.DoesNotContain("StartJob", log);
    }

    [Fact]
    public void TheCloseFlagWithNoDataFileFinishesAnEmptyPage()
    {
        StartPrinter();
        // The flag exists before the program starts and there is no data file.
        File.WriteAllText(Path.Combine(dir, "S1_close.flag"), "");
        Finish(Start());

        Assert.Equal(new[] { "Connect", "StartJob", "StartPage", "FinishPage", "FinishJob", "Disconnect" }, Operations());
    }

    [Fact]
    public void DataWrittenBeforeTheCloseFlagIsAllSent()
    {
        StartPrinter();
        byte[] data = WriteData(150000, "");
        File.WriteAllText(Path.Combine(dir, "S1_close.flag"), "");
        Finish(Start());

        Assert.Equal(new[] { "Connect", "StartJob", "StartPage", "SendData", "SendData", "FinishPage", "FinishJob", "Disconnect" }, Operations());
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "1.prn")));
    }

    [Fact]
    public void CallsThatMainDoesNotMakeReachThePrinter()
    {
        StartPrinter();
        var program = new RalveVex.Program();
        // In process, Connect returns 1 once the stub is reached.
        Assert.Equal(1, program.Connect("127.0.0.1", port));
        Assert.True(program.StartJob(0, 1, "job", "me"));
        Assert.NotNull(program.GetJobStatus());
        program.AbortPage();
        program.KeepAlive();

        // Each direct call reaches the stub with the handle from StartJob, Key 1.
        Assert.Equal(new[] { "Connect", "StartJob", "GetJobStatus", "AbortPage", "KeepAlive" }, Operations());
        string[] calls = Calls();
        Assert.Equal("GetJobStatus Key=1", calls[2]);
        Assert.Equal("AbortPage Key=1", calls[3]);
    }
}
