using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Torrobex.API;

// The game-server stand-in (stubs/Server) as a separate process on a free loopback port, for the
// tests that reach it through the program's own calls. Built once per test run; Dispose kills it.
public class TestServer : IDisposable
{
    static readonly object buildLock = new object();
    static string builtDll;

    public readonly int port;
    readonly Process process;

    // Waits (bounded) for the server's own line saying it listens, so a port taken meanwhile by
    // another program is not mistaken for it; then it tries another port.
    public TestServer()
    {
        string dll = Build();
        for (int attempt = 0; attempt < 3; attempt++)
        {
            port = FreePort();
            ManualResetEventSlim listening = new ManualResetEventSlim();
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("Server listening"))
                {
                    listening.Set();
                }
            };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Stopwatch watch = Stopwatch.StartNew();
            while (!listening.Wait(100) && !process.HasExited && watch.Elapsed.TotalSeconds < 30)
            {
            }
            if (listening.IsSet)
            {
                return;
            }
            Dispose();
        }
        throw new Exception("The server stand-in did not start");
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill(true);
        }
        process.WaitForExit(10000);
        typeof(PlatformConfig).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The URL the program reads: the active details of the PlatformConfig asset it loads (a fresh
    // copy; Dispose drops it again).
    public void UseInPlatformConfig()
    {
        typeof(PlatformConfig).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        PlatformConfig.Instance.ActiveDetails.torrobexURL = "http://127.0.0.1:" + port + "/";
    }

    static string Build([CallerFilePath] string thisFile = "")
    {
        lock (buildLock)
        {
            if (builtDll != null)
            {
                return builtDll;
            }
            string project = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(thisFile)), "stubs", "Server", "Server.csproj");
            string dir = Path.Combine(Path.GetTempPath(), "test-server-" + Guid.NewGuid().ToString("N"));
            string args = "build \"" + project + "\" --artifacts-path \"" + dir + "\" --nologo -v q -nodeReuse:false -p:UseSharedCompilation=false";
            Process build = Process.Start(new ProcessStartInfo("dotnet", args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string log = build.StandardOutput.ReadToEnd();
            if (!build.WaitForExit(180000) || build.ExitCode != 0)
            {
                throw new Exception("The server stand-in did not build: " + log);
            }
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(dir, true);
            builtDll = Path.Combine(dir, "bin", "Server", "debug", "Server.dll");
            return builtDll;
        }
    }
}
