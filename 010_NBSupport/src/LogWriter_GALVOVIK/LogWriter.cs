/*
 * Appends timestamped lines to a text file, by default named after the executing assembly and kept
 * in its folder. Building an instance trims that file to its newest 20000 lines, and
 * GlobalInstance hands out one shared instance created on first use. Each WriteLine opens the file
 * in append mode, composes the line, writes it and closes the file, so no handle stays open
 * between calls. SetFullPath redirects every later write.
 */
namespace LogWriter_GALVOVIK {
    using System;
    using System.IO;
    using System.Text;
    using System.Reflection;

    using System.Globalization;
    using System.Diagnostics;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// LogWriter
    /// </summary>
    class LogWriter : TextWriter {
        private readonly string mFilename;
        private readonly string mPath;
        private string mFullPath;
        private readonly string mCallerName;
        private readonly CultureInfo mFormatProvider;

        private int mMaxLineNum;
        private int mThreadId;
        private Assembly mEntryAssembly;

        
        /// <summary>
        /// This lazy singleton is built under a lock, so two threads that start together share one
        /// instance and the log is trimmed once.
        /// </summary>
        private static LogWriter __globalInstance = null;
        private static readonly object __globalInstanceLock = new object();
        public static LogWriter GlobalInstance {
            get {
                lock ( __globalInstanceLock ) {
                    if ( __globalInstance == null ) {
                        __globalInstance = new LogWriter();
                    }
                }

                return __globalInstance;
            }
        }

        public override Encoding Encoding {
            get {
                return Encoding.UTF8;
            }
        }
        
        public LogWriter() {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            mFilename = assemblyName.Name + ".log";
            mPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            mFullPath = Path.Combine(mPath, mFilename);
            // A fixed culture makes the timestamp text the same whatever the machine's locale is.
            mFormatProvider = new CultureInfo("en-us");
            // The caller tag is the assembly name with "PELRAVEL" removed and then trimmed.
            mCallerName = assemblyName.Name.Replace("PELRAVEL","").Trim();

            //clean log file
            mMaxLineNum = 20000;
            // No caller can reach SetFullPath before this runs, so only the default file is
            // trimmed here.
            CleanLog(mMaxLineNum);
        }

        /// <summary>
        /// All later writes through this instance go to fullPath, including plain WriteLine calls.
        /// A missing folder is created, and an existing file is appended to, not replaced.
        /// </summary>
        public void SetFullPath(string fullPath) {
            mFullPath = fullPath;
            if(!Directory.Exists(Path.GetDirectoryName(fullPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        }

        public void WriteLine(string logContent, string fullPath) {
            SetFullPath(fullPath);
            WriteLine(logContent);
        }

        public override void WriteLine(string logContent) {
            try {
                using (StreamWriter sw = File.AppendText(mFullPath)) {
                    string innerModuleName = "";
                    
                    // The stack walk runs only for this exact caller tag. Frames are scanned from
                    // the innermost outward. The first frame whose module name contains the tag
                    // marks the start, and the first frame after it whose module is neither the
                    // tag's module nor one of the two named framework modules supplies
                    // innerModuleName.
                    if (mCallerName.Equals("WMIACPI2")) {
                        StackTrace stackTrace = new StackTrace();
                        int callerModuleIdx = -1;
                        for (int i = 0; i < stackTrace.FrameCount; i++) {
                            StackFrame stackFrame = stackTrace.GetFrame(i);
                            if (callerModuleIdx < 0) {
                                if (stackFrame.GetMethod().Module.Name.Contains(mCallerName)) {
                                    callerModuleIdx = i;
                                }
                            } else {
                                string moduleName = stackFrame.GetMethod().Module.Name;
                                if (!moduleName.Contains(mCallerName) && !moduleName.Contains("mscorlib.dll") && !moduleName.Contains("PresentationCore.dll")) {
                                    innerModuleName = stackFrame.GetMethod().Module.Name;
                                    break;
                                }
                            }
                        }
                    }

                    mThreadId = Thread.CurrentThread.ManagedThreadId;
                    mEntryAssembly = Assembly.GetEntryAssembly();

                    // If no such module was found, the entry program's assembly name is used
                    // instead.
                    string fullModuleName = string.IsNullOrEmpty(innerModuleName) ? mEntryAssembly.GetName().Name : innerModuleName;

                    // The line is laid out as yyyy-MM-dd HH:mm:ss.fff, then " [", the caller tag,
                    // ":", the module, ":" and then the text exactly as given.
                    string fullContent = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", mFormatProvider);
                    fullContent += " [" + mCallerName + ":";
                    fullContent += fullModuleName + ":";

                    fullContent += logContent;

                    sw.WriteLine(fullContent);

                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e) {
                // A failed write is only reported on the console. The line is dropped and the
                // caller is not told.
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Keeps the last maxLineNum lines. ReadLines streams the count, so a file within the limit
        /// is never loaded whole. For example, 20005 lines with a limit of 20000 lose their first
        /// five lines, and the rest are written back.
        /// </summary>
        public void CleanLog(int maxLineNum) {
            try {
                if (File.Exists(mFullPath) && File.ReadLines(mFullPath).Count() > maxLineNum) {
                    List<string> content = File.ReadAllLines(mFullPath).ToList();

                    while (content.Count() > maxLineNum) {
                        content.RemoveAt(0);
                    }

                    File.WriteAllLines(mFullPath, content.ToArray());
                }
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
            }
        }
    }
}
