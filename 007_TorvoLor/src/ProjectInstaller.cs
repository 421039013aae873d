/*
 * Installs the service for installation tools. It registers the service under a fixed name as a
 * LocalSystem service with automatic start, starts it right after installation and logs around
 * uninstallation. InitializeComponent builds both installers and wires their events, so the
 * constructor must call it before the installers are used.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;
using Microsoft.Win32;

namespace TorvoLor
{
    /// <summary>
    /// RunInstaller(true) lets installation tools discover this class in the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        private string serviceName = "PELRAVEL Foundation Service";

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void ServiceInstaller_Committed(object sender, InstallEventArgs e)
        {
            ServiceController service = new ServiceController(serviceName);
            service.Start();
        }

        /// <summary>
        /// Starts the service under the name serviceInstaller1 registered. A start failure is not
        /// caught here and propagates out of the install step.
        /// </summary>
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            WriteEventLog("AfterInstall enter");
            using (ServiceController service = new ServiceController(serviceInstaller1.ServiceName))
            {
                service.Start();
            }
            WriteEventLog("AfterInstall end");
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            WriteEventLog("BeforeUninstall enter");
            WriteEventLog("BeforeUninstall end");
        }

        /// <summary>
        /// Works like Program.WriteEventLog and swallows every failure, but uses this class's own
        /// copy of the service name as the source.
        /// </summary>
        private void WriteEventLog(string sMessage)
        {
            // Application log, under the service's name as its event source.
            try
            {
                System.Diagnostics.EventLog.WriteEntry(serviceName, sMessage);
            }
            catch
            { }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {
                components.Dispose();

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The account is LocalSystem, so Username and Password stay null; AfterInstall and
        /// BeforeUninstall are the only events wired.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceInstaller1.DisplayName = "PELRAVEL Foundation Service";
            this.serviceInstaller1.ServiceName = "PELRAVEL Foundation Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.serviceInstaller1.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeUninstall);
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }


        #endregion
    }
}
