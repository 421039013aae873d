/*
 * Produces a chosen CPU load by running one busy-wait worker per core, for up to 8 cores, with
 * each worker pinned to its own core. SetAllThread first stops earlier workers. It then probes
 * each core index on the calling thread, starts a worker for each core that exists, and finally
 * restores the caller's affinity. DisableAllThread aborts the workers flagged as open. Both arrays
 * are indexed by core and must stay in step.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls;

namespace BatteryCalibration
{
    public class CPULoadingCtrl
    {
        /// <summary>
        /// bThreadOpen[i] is set only after _threads[i] has been started. DisableAllThread checks
        /// it before calling Abort and clears it afterwards.
        /// </summary>
        bool[] bThreadOpen = new bool[8]; //up to 8 cores
        Thread[] _threads = new Thread[8];
        public CPULoadingCtrl()
        {
            for (int i = 0; i < 8; i++)
                bThreadOpen[i] = false;
        }

        /// <summary>
        /// The percentage must be within 0 to 1; otherwise DrawCpu throws on each worker. A load
        /// already running is stopped first.
        /// </summary>
        public void SetAllThread(double percentage)
        {
            DisableAllThread();
            for (int i = 0; i < 8; i++)
            {
                int cpuIndex = i;
                // This pins the calling thread itself until the loop ends. A nonzero previous mask
                // means core i exists, so the call doubles as that check.
                if (NativeMethods.AssignCurrentThreadInCpu(i).ToInt32() > 0)
                {
                    _threads[i] = new Thread(() =>
                    {
                        NativeMethods.AssignCurrentThreadInCpu(cpuIndex);
                        // A 20000 ms period with 500 ms frames gives 40 frames, and the lambda
                        // returns the same fraction for every frame.
                        DrawCpu(20000, 500, (index, count) => percentage);
                    });
                    _threads[i].Start();
                    bThreadOpen[i] = true;
                }

            }
            // The probing loop left this thread pinned to the last existing core, so it is widened
            // back to the process affinity.
            NativeMethods.SetThreadAffinityMask(NativeMethods.GetCurrentThread(), System.Diagnostics.Process.GetCurrentProcess().ProcessorAffinity);
        }

        public void DisableAllThread()
        {
            for (int i = 0; i < 8; i++)
            {
                if (bThreadOpen[i])
                {
                    _threads[i].Abort();
                    bThreadOpen[i] = false;
                }
            }
        }

        /// <summary>
        /// Loops forever. The only ways out are a thread abort or an invalid argument or usage
        /// value.
        /// </summary>
        private static void DrawCpu(
           int timePerPeriod, int timePerFrame, Func<int, int, double> getCpuUsage)
        {
            if (!(timePerPeriod > 0))
                throw new ArgumentOutOfRangeException("timePerPeriod");
            if (!(timePerFrame > 0))
                throw new ArgumentOutOfRangeException("timePerFrame");

            var frameCountPerPeriod = timePerPeriod / timePerFrame;
            if (frameCountPerPeriod < 1)
                throw new System.InvalidOperationException();

            while (true)
            {
                for (var i = 0; i < frameCountPerPeriod; i++)
                {
                    var usage = getCpuUsage(i, frameCountPerPeriod);
                    if (usage < 0 || usage > 1)
                        throw new System.InvalidOperationException();
                    // The frame is split into spinning and sleeping. With usage 0.3 and 500 ms
                    // frames, the thread spins for about 150 ms and sleeps for 350 ms.
                    var busyTime = timePerFrame * usage;
                    var ticks = System.Environment.TickCount;
                    while (System.Environment.TickCount - ticks <= busyTime) ;
                    var leftTime = (int)(timePerFrame - busyTime);
                    Thread.Sleep(leftTime);
                }
            }
        }
    }

    internal static class NativeMethods
    {
        // kernel32
        [DllImport("kernel32.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        internal static extern IntPtr SetThreadAffinityMask(IntPtr hThread, IntPtr dwThreadAffinityMask);

        [DllImport("kernel32.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetCurrentThread();

        public static IntPtr AssignCurrentThreadInCpu(int cpuIndex)
        {
            // Index 3 gives mask 8, binary 1000, which selects only the fourth core. The return
            // value is the thread's previous mask, or zero on failure.
            return SetThreadAffinityMask(GetCurrentThread(), new IntPtr(1 << cpuIndex));
        }
    }
}
