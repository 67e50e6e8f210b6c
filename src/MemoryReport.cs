using System;
using System.Diagnostics;

/// <summary>
/// A short text on the memory the game uses, for the on-screen reporter.
/// </summary>
public class MemoryReport
{
    static MemoryReport instance;

    public static MemoryReport Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MemoryReport();
            }
            return instance;
        }
    }

    /// <summary>
    /// The managed heap and the whole process, in megabytes, e.g. "Heap: 12.3 MB\nProcess: 80.1 MB".
    /// </summary>
    public string GetReport()
    {
        double heapMb = GC.GetTotalMemory(false) / (1024.0 * 1024.0);
        double processMb;
        using (Process process = Process.GetCurrentProcess())
        {
            processMb = process.WorkingSet64 / (1024.0 * 1024.0);
        }
        return string.Format("Heap: {0:0.0} MB\nProcess: {1:0.0} MB", heapMb, processMb);
    }
}
