/*
 * Finds processes by name and shuts them down, first by asking each to close its main window and,
 * after a timeout, by killing those left, reporting whether any remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Torlatix.Vantage.Setup.UI.Utility
{
    static class ProcessExtension
    {
        public static Process[] GetProcessesWithName(String processName)
        {
            // Both sides are upper-cased, so the match ignores case; the name is compared with
            // ProcessName, which has no file extension.
            processName = processName.ToUpper();

            Process[] processes = Process.GetProcesses();
            processes = processes.Where(p => p.ProcessName.ToUpper().Equals(processName)).ToArray();

            if (processes == null)
            {
                return new Process[0];
            }
            return processes;
        }

        public static async Task<Boolean> StopProcessesWithName(String processName)
        {
            int waitTime = 0;
            var processState = new Dictionary<int, bool>();
            Process[] processes = GetProcessesWithName(processName);

            // Polls every 200 ms for at most 5000 ms, so about 25 passes, while any matching
            // process remains.
            while (processes.Length != 0 && waitTime < 5000)
            {
                await Task.Delay(200);
                foreach (Process p in processes)
                {
                    // processState remembers Ids already asked to close, so each process gets one
                    // CloseMainWindow request even though it is listed again on each pass.
                    if (!processState.ContainsKey(p.Id))
                    {
                        p.CloseMainWindow();
                        processState.Add(p.Id, true);
                    }
                }
                processes = GetProcessesWithName(processName);
                waitTime += 200;
            }

            if (processes.Length != 0)
            {
                //Try to stop more brutally
                foreach (Process p in processes)
                {
                    // Kill is called only on processes still present after the polite timeout; one
                    // that has exited on its own since then is skipped.
                    try
                    {
                        p.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                // Gives killed processes a second to exit before the final check.
                await Task.Delay(1000);
                processes = GetProcessesWithName(processName);
            }
            return processes.Length == 0;
        }
    }
}
