/*
 * Exercises the program's DependencyResolver, reached through GetInstance. Every listed binding
 * must resolve to a real object. Transient and singleton bindings are told apart by resolving
 * twice and comparing identity. Handler bindings must put the same object behind both of their
 * interfaces. The logger service must pass a message to every bound logger: one added at run time,
 * which records it at once, and the file logger, which the test polls for.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorsaTo;
using DorsaTo.DependencyInjection;
using DorsaTo.Logger;
using DorsaTo.ViewModels;
using DorsaTo.ViewModels.Windows;
using MvaAppApiShared.Info;
using MvaAppApiShared.Services;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Diagnose;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppNetFrameworkShared.Services.Logging;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppShared;
using MvaAppShared.Logging;
using MvaAppShared.Services;
using Xunit;

namespace Pelravel.Tests.DorsaTo
{
    /// <summary>
    /// The program's own kernel under Mono. Left out: what needs WPF types (the apps configuration
    /// view models), Core Audio (MMDeviceEnumerator, so the audio enumerator, the dump collectors
    /// and the view models using them) or the Windows service manager (WindowsServicesViewModel).
    /// </summary>
    public class DependencyResolverTests
    {
        /// <summary>
        /// Holds whatever GetInstance returns; both tests resolve through it.
        /// </summary>
        private readonly DependencyResolver _resolver = DependencyResolver.GetInstance();

        [Fact]
        public void BindingsResolveToRealObjectsAndSingletonsOnlyOnce()
        {
            // These bindings are only checked to resolve to non-null objects; their lifetime is
            // not checked here.
            object[] unscoped =
            {
                _resolver.Get<ITaskService>(), _resolver.Get<IModelsConfigValidator>(), _resolver.Get<IOsInfo>(),
                _resolver.Get<IKnownRegsHandler>(), _resolver.Get<IZipService>(), _resolver.Get<ITimeService>(),
                _resolver.Get<IProcessHandler>(), _resolver.Get<IAppsConfigService>(), _resolver.Get<IPrivacySettingsService>(),
                _resolver.Get<IOsRestartService>(), _resolver.Get<IMessageBoxService>(), _resolver.Get<IPnpUtilOutputToDriverParser>(),
                _resolver.Get<IDriversService>(), _resolver.Get<IVaLocaleMapService>(), _resolver.Get<IAppsRegCleaner>(),
                _resolver.Get<IApoVerificator>(), _resolver.Get<IApoDataSupplier>(), _resolver.Get<IMvaAppInfoCollection>(),
                _resolver.Get<IProblemResolvingWindowViewModel>()
            };
            Assert.DoesNotContain(null, unscoped);
            Assert.IsType<DorsaToInfo>(_resolver.Get<IMvaAppInfo>());
            // Two resolves give two objects, so this view model is created anew on each Get.
            Assert.NotSame(_resolver.Get<IProblemResolvingWindowViewModel>(), _resolver.Get<IProblemResolvingWindowViewModel>());

            // Each of these must resolve to one object that is returned again on the next Get.
            assertSingleton<IAarConfigService>();
            assertSingleton<ILoggerService>();
            assertSingleton<IFileService>();
            assertSingleton<IRegistryService>();
            assertSingleton<IWindowsServiceController>();
            assertSingleton<ICultureInfoHolder>();
            assertSingleton<IMvaApplicationInfoHolder>();
            assertSingleton<IKeywordActivationModelHelper>();
            assertSingleton<IMainWindowViewModel>();
            assertSingleton<ILogsViewModel>();
            assertSingleton<IEnableLuaViewModel>();
            assertSingleton<IConsoleLoggerViewModel>();
            assertSingleton<IFooterViewModel>();
            // Single throws unless exactly one FileLogger is bound, and Same shows that logger is
            // one shared instance.
            Assert.Same(_resolver.Get<IEnumerable<ILogger>>().OfType<FileLogger>().Single(), _resolver.Get<IEnumerable<ILogger>>().OfType<FileLogger>().Single());

            // One object behind both interfaces of each handler binding.
            Assert.Equal(new IWindowsServiceHandler[] { assertSingleton<IAarServiceHandler>(), assertSingleton<IIntelAudioServiceHandler>() },
                _resolver.Get<IEnumerable<IWindowsServiceHandler>>());
            // Assert.Equal compares the sequences in order, so the bound handlers must come in
            // this order.
            Assert.Equal(new ILogsHandler[] { assertSingleton<IIntelKeywordDetectorAdapterHandler>(), assertSingleton<ISecondStageDumpsHandler>() },
                _resolver.Get<IEnumerable<ILogsHandler>>());

            // The collection is built once, with its seven detectors.
            Assert.Equal(7, assertSingleton<IProblemDetectorsCollection>().ProblemDetectors.Distinct().Count());
        }

        [Fact]
        public async Task LoggerServiceHandsAMessageToEveryBoundLogger()
        {
            // Added to the resolver's loggers so the message can be seen without reading the file.
            var addedLogger = new RecordingLogger();
            _resolver.AddLogger(addedLogger);
            // The GUID makes the text unique, so lines left in the log file by earlier runs cannot
            // match.
            var text = "Logger test " + Guid.NewGuid();

            _resolver.Get<ILoggerService>().Log(text);

            // Single also fails if the message arrived more than once; Log without a severity is
            // expected to record Info.
            Assert.Equal(MessageSeverity.Info, addedLogger.Messages.Single(x => x.Message == text).Severity);
            // The file logger appends on a pool task.
            var logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorsaToLog.log");
            // Polls at most 50 times at 100 ms, about 5 seconds, until the file exists and holds
            // the line.
            for (var i = 0; i < 50 && !(File.Exists(logFilePath) && File.ReadAllText(logFilePath).Contains($"Info -- {text}\r\n")); i++)
            {
                await Task.Delay(100);
            }

            // Asserted again after the loop, so a timeout fails with the file's contents rather
            // than passing silently.
            Assert.Contains($"Info -- {text}\r\n", File.ReadAllText(logFilePath));
        }

        /// <summary>
        /// Resolves T twice and requires the same non-null object both times, returning it so
        /// callers can compare it with collection contents.
        /// </summary>
        private T assertSingleton<T>() where T : class
        {
            var first = _resolver.Get<T>();
            Assert.NotNull(first);
            Assert.Same(first, _resolver.Get<T>());
            return first;
        }

        /// <summary>
        /// Logger that stores every message it receives; the concurrent queue allows LogAsync to be
        /// called from several threads at once.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public ConcurrentQueue<LogMessage> Messages { get; } = new ConcurrentQueue<LogMessage>();

            /// <summary>
            /// Completes synchronously, so the message is already queued when Log returns.
            /// </summary>
            public Task LogAsync(LogMessage message)
            {
                Messages.Enqueue(message);
                return Task.CompletedTask;
            }
        }
    }
}
