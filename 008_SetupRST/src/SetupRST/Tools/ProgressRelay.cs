using System;

namespace SetupRST.Tools
{
    /// <summary>
    /// Passes each report on at once, on the reporting thread (Progress&lt;T&gt; would post it).
    /// </summary>
    internal class ProgressRelay : IProgress<int>
    {
        private readonly Action<int> _report;

        public ProgressRelay(Action<int> report)
        {
            _report = report;
        }

        public void Report(int value)
        {
            _report(value);
        }

        /// <summary>
        /// Maps 0..100 of the returned reporter onto min..max of the parent.
        /// </summary>
        public static IProgress<int> Range(IProgress<int> parent, int min, int max)
        {
            return new ProgressRelay(value => parent.Report(min + (max - min) * value / 100));
        }
    }
}
