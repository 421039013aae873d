/*
 * Drives AarServiceHandler through a fake controller whose in-memory table of service names and
 * statuses the test edits while the handler watches it. Status changes arrive through
 * ServiceStatusChanged on another thread, so a BlockingCollection passes them to the test with a
 * timeout. The fake can also mark names as Disabled so that Start throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppShared;
using Xunit;

namespace Pelravel.Tests.MvaAppShared
{
    public class WindowsServicesTests
    {
        [Fact]
        public void StatusChangesRaiseServiceStatusChangedAlsoAfterAFailedStatusRead()
        {
            var controller = new FakeWindowsServiceController();
            controller.Services["AarSvc_1a2b"] = ServiceControllerStatus.Running;
            var handler = new AarServiceHandler(controller, new TaskService());
            var statuses = new BlockingCollection<ServiceControllerStatus>();
            handler.ServiceStatusChanged += (sender, e) => statuses.Add(e.Status);

            // The five-second waits stop a handler that never reports from hanging the test.
            Assert.True(statuses.TryTake(out var status, 5000));
            Assert.Equal(ServiceControllerStatus.Running, status);

            // A driver reinstall removes the service and creates it again: the next read of the
            // old one fails.
            controller.Services.Clear();
            controller.Services["AarSvc_3c4d"] = ServiceControllerStatus.Stopped;

            Assert.True(statuses.TryTake(out status, 5000));
            Assert.Equal(ServiceControllerStatus.Stopped, status);
            // After the failed read of the old name, the handler must switch to the newly created
            // service rather than keep the stale one.
            Assert.Equal("AarSvc_3c4d", handler.Service.ServiceName);
        }
    }

    /// <summary>
    /// Fakes the Windows service manager; starting a service in Disabled throws as Windows does.
    /// </summary>
    internal class FakeWindowsServiceController : IWindowsServiceController
    {
        public ConcurrentDictionary<string, ServiceControllerStatus> Services { get; } = new ConcurrentDictionary<string, ServiceControllerStatus>();

        public List<string> Disabled { get; } = new List<string>();

        public IEnumerable<string> GetServiceNames() => Services.Keys.ToArray();

        /// <summary>
        /// Reading a name that is not in the table throws, which is how a removed service shows up
        /// to the handler.
        /// </summary>
        public ServiceControllerStatus GetStatus(string serviceName) =>
            Services.TryGetValue(serviceName, out var status) ? status : throw new InvalidOperationException($"Service {serviceName} was not found.");

        /// <summary>
        /// The throw sits inside the assignment, so a disabled service's status is left unchanged.
        /// </summary>
        public void Start(string serviceName, TimeSpan timeout) =>
            Services[serviceName] = Disabled.Contains(serviceName) ? throw new InvalidOperationException($"Cannot start service {serviceName}.") : ServiceControllerStatus.Running;

        public void Stop(string serviceName, TimeSpan timeout) => Services[serviceName] = ServiceControllerStatus.Stopped;
    }
}
