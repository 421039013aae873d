/*
 * Builds one Ninject kernel that maps the application's services, diagnostic collectors, problem
 * detectors and view models to concrete classes, and shares it through a single lazily created
 * resolver. The private constructor registers all bindings in four groups before any object is
 * requested. Callers then ask for objects through Get<T>, and Ninject builds each class's
 * constructor dependencies from the same bindings. Lifetimes vary by binding: unscoped bindings
 * give a new object per request, singleton bindings give one object per kernel, and the registry
 * service gives one object per thread.
 */
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Diagnose;
using MvaAppShared;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppNetFrameworkShared.Services.Logging;
using MvaAppApiShared.Services;
using MvaAppApiShared.Info;
using DorsaTo.Logger;
using MvaAppShared.Logging;
using DorsaTo.Services;
using Ninject;
using DorsaTo.ViewModels;
using DorsaTo.ViewModels.Windows;
using MvaAppShared.Services;
using NAudio.CoreAudioApi;


namespace DorsaTo.DependencyInjection
{
    public class DependencyResolver
    {
        /// <summary>
        /// Owns every binding and every singleton-scoped object, so those objects live as long as
        /// this resolver's shared instance is held.
        /// </summary>
        private IKernel _kernel;

        private static DependencyResolver _instance;

        private DependencyResolver()
        {
            _kernel = new StandardKernel();
            // With this Ninject setting, a dependency that resolves to null is passed to the
            // constructor as null instead of making activation fail.
            _kernel.Settings.AllowNullInjection = true;

            // Ninject resolves bindings only when an object is requested, so the order of these
            // four groups does not change what gets built.
            bindCommonServices(_kernel);
            bindDiagnoseServices(_kernel);
            bindProblemDetectorsServices(_kernel);
            bindViewModels(_kernel);
        }

        public static DependencyResolver GetInstance()
        {
            // The first call builds the kernel and registers all bindings, and every later call
            // returns that same instance.
            if (_instance == null)
            {
                _instance = new DependencyResolver();
            }

            return _instance;
        }

        public void AddLogger(ILogger logger)
        {
            // Adds a second ILogger binding next to the FileLogger one rather than replacing it.
            // Both bindings are then returned when all ILogger bindings are requested, and this
            // one always yields the exact object passed in.
            _kernel.Bind<ILogger>().ToConstant(logger);
        }

        public T Get<T>()
        {
            // Whether the result is a new or shared object depends on the scope given to T's
            // binding below.
            return _kernel.Get<T>();
        }


        private void bindCommonServices(IKernel kernel)
        {
            _kernel.Bind<ITaskService>().To<TaskService>();
            // Singleton scope means one FileLogger per kernel, shared by every class that asks for
            // ILogger through this binding.
            _kernel.Bind<ILogger>().To<FileLogger>().InSingletonScope();
            _kernel.Bind<IAarConfigService>().To<AarConfigService>().InSingletonScope();
            _kernel.Bind<ILoggerService>().To<LoggerService>().InSingletonScope();
            _kernel.Bind<IFileService>().To<FileService>().InSingletonScope();
            // Thread scope gives each thread its own RegistryService, while repeated requests on
            // the same thread get the same object.
            _kernel.Bind<IRegistryService>().To<RegistryService>().InThreadScope();
            _kernel.Bind<IWindowsServiceController>().To<WindowsServiceController>().InSingletonScope();
            _kernel.Bind<ICultureInfoHolder>().To<CultureInfoHolder>().InSingletonScope();
            _kernel.Bind<IMvaApplicationInfoHolder>().To<MvaApplicationInfoHolder>().InSingletonScope();
            _kernel.Bind<IKeywordActivationModelHelper>().To<KeywordActivationModelHelper>().InSingletonScope();
            // Bindings with no scope are transient, so every request or injection builds a fresh
            // instance.
            _kernel.Bind<IModelsConfigValidator>().To<ModelsConfigValidator>();

            // A Ninject binding that lists two interfaces shares one singleton between them.
            // IWindowsServiceHandler also gets a binding on the next line, so it has two
            // implementations and is meant to be consumed as a collection.
            _kernel.Bind<IWindowsServiceHandler, IAarServiceHandler>().To<AarServiceHandler>().InSingletonScope();
            _kernel.Bind<IWindowsServiceHandler, IIntelAudioServiceHandler>().To<IntelAudioServiceHandler>().InSingletonScope();

            // As with the service handlers, ILogsHandler has two bindings, and each implementation
            // is also reachable through its own specific interface as the same singleton.
            _kernel.Bind<ILogsHandler, IIntelKeywordDetectorAdapterHandler>().To<IntelKeywordDetectorAdapterHandler>().InSingletonScope();
            _kernel.Bind<ILogsHandler, ISecondStageDumpsHandler>().To<SecondStageDumpsHandler>().InSingletonScope();

            _kernel.Bind<IOsInfo>().To<OsInfo>();
            _kernel.Bind<IKnownRegsHandler>().To<KnownRegsHandler>();
            _kernel.Bind<IMvaAppInfo>().To<DorsaToInfo>();
            _kernel.Bind<IZipService>().To<ZipService>();
            _kernel.Bind<ITimeService>().To<TimeService>();
            _kernel.Bind<IProcessHandler>().To<ProcessHandler>();

            // Registers the NAudio enumerator as its own transient type, so classes such as the
            // audio devices enumerator can get a new one through their constructors.
            _kernel.Bind<MMDeviceEnumerator>().ToSelf();
            _kernel.Bind<IAudioDevicesEnumerator>().To<AudioDevicesEnumerator>();

            _kernel.Bind<IAppsConfigService>().To<AppsConfigService>();
            _kernel.Bind<IPrivacySettingsService>().To<PrivacySettingsService>();

            _kernel.Bind<IOsRestartService>().To<OsRestartService>();
            _kernel.Bind<IMessageBoxService>().To<MessageBoxService>();
            _kernel.Bind<IPnpUtilOutputToDriverParser>().To<PnpUtilOutputToDriverParser>();
            _kernel.Bind<IDriversService>().To<PnpUtilDriversService>();
            _kernel.Bind<IVaLocaleMapService>().To<VaLocaleMapService>();
            _kernel.Bind<IAppsRegCleaner>().To<AppsRegCleaner>();
            _kernel.Bind<IApoVerificator>().To<ApoVerificator>();
            _kernel.Bind<IApoDataSupplier>().To<ApoDataSupplier>();
        }

        private void bindDiagnoseServices(IKernel kernel)
        {
            _kernel.Bind<IDumpCollectorService>().To<DumpCollectorService>();
            _kernel.Bind<IMvaAppInfoCollection>().To<MvaAppInfoCollection>();

            // IDumpCollector has seventeen bindings, so a request for all of them yields one fresh
            // instance of each collector class.
            _kernel.Bind<IDumpCollector>().To<MvaAppsLogsCollector>();
            _kernel.Bind<IDumpCollector>().To<AarConfigCollector>();
            _kernel.Bind<IDumpCollector>().To<IntelKeywordDetectionAdapterLogsCollector>();
            _kernel.Bind<IDumpCollector>().To<DriversListCollector>();
            _kernel.Bind<IDumpCollector>().To<AarServiceStatusCollector>();
            _kernel.Bind<IDumpCollector>().To<SpeechOneCoreRegsCollector>();
            _kernel.Bind<IDumpCollector>().To<EnableLuaStatusCollector>();
            _kernel.Bind<IDumpCollector>().To<SystemInfoCollector>();
            _kernel.Bind<IDumpCollector>().To<DriversInstallationLogsCollector>();
            _kernel.Bind<IDumpCollector>().To<OneSettingsCollector>();
            _kernel.Bind<IDumpCollector>().To<BkcVersionCollector>();
            _kernel.Bind<IDumpCollector>().To<AudioProcessingObjectsRegsCollector>();
            _kernel.Bind<IDumpCollector>().To<MMDevicesAudioRegsCollector>();
            _kernel.Bind<IDumpCollector>().To<IoctlInterfaceParametersCollector>();
            _kernel.Bind<IDumpCollector>().To<IntelMvaExtensionInfCollector>();
            _kernel.Bind<IDumpCollector>().To<AudioDevicesCollector>();
            _kernel.Bind<IDumpCollector>().To<IntelAudioServiceStatusCollector>();
        }

        private void bindProblemDetectorsServices(IKernel kernel)
        {
            // The collection is a singleton, so it is built once per kernel. The seven
            // IProblemDetector bindings below are transient.
            _kernel.Bind<IProblemDetectorsCollection>().To<ProblemDetectorsCollection>().InSingletonScope();

            // Each line adds one more IProblemDetector implementation. A request for all of them
            // returns one instance of each.
            _kernel.Bind<IProblemDetector>().To<TestAppsLanguagesConfigurationProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<TestAppsPrivacySettingsProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<WindowsServicesProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<EnableLuaProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<ApoProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<AppConfigurationToVaLocaleMapProblemDetector>();
            _kernel.Bind<IProblemDetector>().To<IntelMvaExtensionNotInstalledProblemDetector>();
        }

        private void bindViewModels(IKernel kernel)
        {
            // Singleton view models keep their state across every view that resolves them from
            // this kernel.
            _kernel.Bind<IMainWindowViewModel>().To<MainWindowViewModel>().InSingletonScope();
            _kernel.Bind<IAppsConfigurationViewModel>().To<AppsConfigurationViewModel>().InSingletonScope();
            _kernel.Bind<IWindowsServicesViewModel>().To<WindowsServicesViewModel>().InSingletonScope();
            _kernel.Bind<ILogsViewModel>().To<LogsViewModel>().InSingletonScope();
            _kernel.Bind<IEnableLuaViewModel>().To<EnableLuaViewModel>().InSingletonScope();
            _kernel.Bind<IDiagnoseViewModel>().To<DiagnoseViewModel>().InSingletonScope();
            _kernel.Bind<IConsoleLoggerViewModel>().To<ConsoleLoggerViewModel>().InSingletonScope();
            _kernel.Bind<IFooterViewModel>().To<FooterViewModel>().InSingletonScope();

            // These two window view models are transient, so each window gets a fresh instance to
            // initialize with its own context.
            _kernel.Bind<IProblemResolvingWindowViewModel>().To<ProblemResolvingWindowViewModel>();
            _kernel.Bind<ICurrentAppsConfigWindowViewModel>().To<CurrentAppsConfigWindowViewModel>();
            _kernel.Bind<IAudioDeviceConfigViewModel>().To<AudioDeviceConfigViewModel>().InSingletonScope();

        }
    }
}
