/*
 * Chooses between running as a service and acting as a command-line controller for the installed
 * one. With no arguments it hands a Service1 instance to ServiceBase.Run. With an argument it
 * calls the ServiceInstallerSCM helpers: "start" and "restart" stop a running service and then
 * start it, "stop" stops it unless it is already stopped, and any other argument is only recorded
 * in the event log. Any exception is reported to the event log under the service name.
 */
using System;
using System.ServiceProcess;
using IXTERIO;

namespace TorvoLor
{
    static class Program
    {
        /// <summary>
        /// Must stay equal to the ServiceName that ProjectInstaller registers, since Main and
        /// Service1 address the installed service by this string; it is also the event-log source.
        /// </summary>
        public static string serviceName = "PELRAVEL Foundation Service";

        public static string versionUsingJson6 = "1.0.1910.2101";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[] 
			        { 
				        new Service1() 
			        };
                    ServiceBase.Run(ServicesToRun);
                }
                else
                {
                    //读取传递进来的参数 并执行
                    string arguments = args[0];
                    // Only args[0] is read, and it is compared case-insensitively through ToLower.
                    if (arguments.ToLower() == "start" || arguments.ToLower() == "restart")
                    {
                        //解决重启服务出错的问题
                        if (ServiceInstallerSCM.GetServiceStatus(serviceName) == ServiceState.Running)
                            ServiceInstallerSCM.StopService(serviceName);
                        ServiceInstallerSCM.StartService(serviceName);
                    }
                    else if (arguments.ToLower() == "stop")
                    {
                        if (ServiceInstallerSCM.GetServiceStatus(serviceName) != ServiceState.Stopped)
                            ServiceInstallerSCM.StopService(serviceName);

                        // The argument is logged after the stop request, so it is still recorded
                        // when the service was already stopped.
                        WriteEventLog(arguments);
                    }
                    else
                    {
                        WriteEventLog(arguments);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteEventLog(ex.Message);
            }
        }

        public static void WriteEventLog(string sMessage)
        {
            // Application log, under the service's name as its event source.
            try
            {
                System.Diagnostics.EventLog.WriteEntry(serviceName, sMessage);
            }
            catch
            { }
        }
    }
}
