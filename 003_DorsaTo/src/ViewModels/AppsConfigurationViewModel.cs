/*
 * Presents a form for choosing between production voice apps and a set of test apps, each paired
 * with a keyword activation model and a shared language. It can also load the stored configuration
 * back into that form and save the form's choices. Loading goes through
 * `_appsConfigService.GetAppsConfiguration`, passes `_modelsConfigValidator`, and then fills the
 * language, Cortana and the three test app settings in turn. Saving asks the user to confirm,
 * builds one `MvaAppConfiguration` per enabled app from the UI fields, and passes them to
 * `_appsConfigService.SetupNewConfiguration`. Combo box selections are stored as indexes into
 * cached arrays of cultures and models, and these must stay stable for those indexes to remain
 * valid.
 */
using MvaAppApiShared.Info;
using MvaAppApiShared.Services;
using MvaAppApiShared.Settings;
using MvaAppNetFrameworkShared.Models;
using MvaAppNetFrameworkShared.Services;
using MvaAppShared.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    /// <summary>
    /// View model behind the apps configuration screen. Its state is bindable flags, indexes and
    /// text fields, and three commands read and write them.
    /// </summary>
    public class AppsConfigurationViewModel : ViewModelBase, IAppsConfigurationViewModel
    {
        #region Private

        // higher order services
        private readonly ICultureInfoHolder _cultureInfoHolder;
        private readonly IKeywordActivationModelHelper _keywordActivationModelHelper;
        private readonly IModelsConfigValidator _modelsConfigValidator;
        /// <summary>
        /// The only dependency that reads or writes the stored configuration. The validator is
        /// consulted only when loading, not when saving.
        /// </summary>
        private readonly IAppsConfigService _appsConfigService;

        // UI Variables
        private bool _useProductionApps = true;
        /// <summary>
        /// The Cortana app is configured differently from the three test apps: it picks from
        /// CortanaKeywordActivationModels and has no custom model option.
        /// </summary>
        private bool _useCortanaApp;
        private bool _useMvaAppOne;
        private bool _useMvaAppTwo;
        private bool _useMvaAppThree;
        /// <summary>
        /// When true, the language comes from CustomLanguageText parsed as an LCID rather than from
        /// the Lcids combo box selection.
        /// </summary>
        private bool _useCustomLanguage;

        /// <summary>
        /// When one of these is true, the matching custom display name and guid text fields build a
        /// new model instead of using the combo box selection from KeywordActivationModels.
        /// </summary>
        private bool _mvaAppOneUseCustomModel;
        private bool _mvaAppTwoUseCustomModel;
        private bool _mvaAppThreeUseCustomModel;

        // id's must be > -1
        private int _mvaAppOneSelectedModelIndex = -1;
        private int _mvaAppTwoSelectedModelIndex = -1;
        private int _mvaAppThreeSelectedModelIndex = -1;
        private int _cortanaSelectedModelIndex = -1;
        /// <summary>
        /// Indexes into the cached Lcids array. The value -1 means nothing is selected, and the
        /// save path treats any out-of-range index as no language chosen.
        /// </summary>
        private int _lcidSeletedIndex = -1;

        /// <summary>
        /// Placeholder texts shown until the user types. "LCID" does not parse as an integer, so
        /// saving with the custom language on and this default text fails with an error log.
        /// </summary>
        private string _customLanguageText = "LCID";
        private string _mvaAppOneCustomDisplayName = "Display name";
        /// <summary>
        /// The display name and guid texts are copied into the model exactly as typed when a custom
        /// model is used.
        /// </summary>
        private string _mvaAppOneCustomGuid = "GUID";
        private string _mvaAppTwoCustomDisplayName = "Display name";
        private string _mvaAppTwoCustomGuid = "GUID";
        private string _mvaAppThreeCustomDisplayName = "Display name";
        private string _mvaAppThreeCustomGuid = "GUID";

        // Config variables
        private CultureInfo[] _lcids;
        /// <summary>
        /// Lazily filled snapshots of the helper collections. Array.IndexOf and the combo box
        /// indexes depend on these arrays not changing once built.
        /// </summary>
        private KeywordActivationModel[] _keywordActivationModels;
        private KeywordActivationModel[] _cortanaKeywordActivationModels;

        #endregion

        public AppsConfigurationViewModel(
            ILoggerService loggerService,
            ICultureInfoHolder cultureInfoHolder,
            IKeywordActivationModelHelper keywordActivationModelHelper,
            IModelsConfigValidator modelsConfigValidator,
            IAppsConfigService appsConfigService) : base(loggerService)
        {
            _cultureInfoHolder = cultureInfoHolder;
            _keywordActivationModelHelper = keywordActivationModelHelper;
            _modelsConfigValidator = modelsConfigValidator;
            _appsConfigService = appsConfigService;

            // The commands are assigned here because their properties only have private setters,
            // so bindings see them from construction on.
            prepareAppsConfigurationCommands();
            
            IsUIEnabled = true;
        }

        #region Public

        #region Commands

        public ICommand GetAppsConfigurationInfo { get; private set; }
        public ICommand GetCurrentAppsConfig { get; private set; }
        public ICommand UpdateAppsConfig { get; private set; }

        #endregion

        #region Main Properties

        /// <summary>
        /// Master switch between production and test apps. Every visibility property below depends
        /// on it.
        /// </summary>
        public bool UseProductionApps
        {
            get => _useProductionApps;
            set
            {
                if (value != _useProductionApps)
                {
                    _useProductionApps = value;
                    // Passes null rather than a name. In WPF, a PropertyChanged event with a null
                    // name tells bindings to re-read every property, so UseTestApps and all
                    // computed visibilities refresh together.
                    onPropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Inverse view of UseProductionApps, so two radio buttons can bind to one field. It has no
        /// backing field of its own.
        /// </summary>
        public bool UseTestApps
        {
            get => !UseProductionApps;
            set
            {
                // Routes through UseProductionApps so the change check and full refresh happen
                // there. The extra notify below fires even when the value did not change.
                UseProductionApps = !value;
                onPropertyChanged(null);
            }
        }

        #endregion

        #region App Creation Properties

        // Use apps
        public bool UseCortanaApp
        {
            get => _useCortanaApp;
            set
            {
                if (value != _useCortanaApp)
                {
                    _useCortanaApp = value;
                    // Only this property is notified because no computed visibility reads
                    // UseCortanaApp.
                    onPropertyChanged(nameof(UseCortanaApp));
                }
            }
        }

        public bool UseMvaAppOne
        {
            get => _useMvaAppOne;
            set
            {
                if (value != _useMvaAppOne)
                {
                    _useMvaAppOne = value;
                    onPropertyChanged(null);
                }
            }
        }

        public bool UseMvaAppTwo
        {
            get => _useMvaAppTwo;
            set
            {
                if (value != _useMvaAppTwo)
                {
                    _useMvaAppTwo = value;
                    onPropertyChanged(nameof(UseMvaAppTwo));
                }
            }
        }

        public bool UseMvaAppThree
        {
            get => _useMvaAppThree;
            set
            {
                if (value != _useMvaAppThree)
                {
                    _useMvaAppThree = value;
                    onPropertyChanged(nameof(UseMvaAppThree));
                }
            }
        }

        // Custom Language
        public bool UseCustomLanguage
        {
            get => _useCustomLanguage;
            set
            {
                if (value != _useCustomLanguage)
                {
                    _useCustomLanguage = value;
                    // A full refresh is needed because both CustomLanguageTextBoxVisibility and
                    // LanguageComboBoxVisibility read this flag.
                    onPropertyChanged(null);
                }
            }
        }

        // Custom Keyword Activation Model
        public bool MvaAppOneUseCustomModel
        {
            get => _mvaAppOneUseCustomModel;
            set
            {
                if (value != _mvaAppOneUseCustomModel)
                {
                    _mvaAppOneUseCustomModel = value;
                    // A full refresh updates the combo box and custom model visibilities for this
                    // app, which switch as a pair.
                    onPropertyChanged(null);
                }
            }
        }

        public bool MvaAppTwoUseCustomModel
        {
            get => _mvaAppTwoUseCustomModel;
            set
            {
                if (value != _mvaAppTwoUseCustomModel)
                {
                    _mvaAppTwoUseCustomModel = value;
                    onPropertyChanged(null);
                }
            }
        }

        public bool MvaAppThreeUseCustomModel
        {
            get => _mvaAppThreeUseCustomModel;
            set
            {
                if (value != _mvaAppThreeUseCustomModel)
                {
                    _mvaAppThreeUseCustomModel = value;
                    onPropertyChanged(null);
                }
            }
        }

        // ComboBox selection helpers
        public int MvaAppOneSelectedModelIndex
        {
            // Index into KeywordActivationModels. The three test apps share that list, so equal
            // indexes pick the same model object.
            get => _mvaAppOneSelectedModelIndex;
            set
            {
                if (_mvaAppOneSelectedModelIndex != value)
                {
                    _mvaAppOneSelectedModelIndex = value;
                    onPropertyChanged(nameof(MvaAppOneSelectedModelIndex));
                }
            }
        }

        public int MvaAppTwoSelectedModelIndex
        {
            get => _mvaAppTwoSelectedModelIndex;
            set
            {
                if (_mvaAppTwoSelectedModelIndex != value)
                {
                    _mvaAppTwoSelectedModelIndex = value;
                    onPropertyChanged(nameof(MvaAppTwoSelectedModelIndex));
                }
            }
        }

        public int MvaAppThreeSelectedModelIndex
        {
            get => _mvaAppThreeSelectedModelIndex;
            set
            {
                if (_mvaAppThreeSelectedModelIndex != value)
                {
                    _mvaAppThreeSelectedModelIndex = value;
                    onPropertyChanged(nameof(MvaAppThreeSelectedModelIndex));
                }
            }
        }

        /// <summary>
        /// Index into CortanaKeywordActivationModels, which is a separate list from
        /// KeywordActivationModels.
        /// </summary>
        public int CortanaSelectedModelIndex
        {
            get => _cortanaSelectedModelIndex;
            set
            {
                if (_cortanaSelectedModelIndex != value)
                {
                    _cortanaSelectedModelIndex = value;
                    onPropertyChanged(nameof(CortanaSelectedModelIndex));
                }
            }
        }

        /// <summary>
        /// Set either by the language combo box or by setupLcidFromCurrentConfig when a stored
        /// culture matches one in Lcids.
        /// </summary>
        public int LcidSeletedIndex
        {
            get => _lcidSeletedIndex;
            set
            {
                if (_lcidSeletedIndex != value)
                {
                    _lcidSeletedIndex = value;
                    onPropertyChanged(nameof(LcidSeletedIndex));
                }
            }
        }

        // Custom text box data
        public string CustomLanguageText
        {
            get => _customLanguageText;
            set
            {
                if (_customLanguageText != value)
                {
                    _customLanguageText = value;
                    onPropertyChanged(nameof(CustomLanguageText));
                }
            }
        }

        public string MvaAppOneCustomDisplayName
        {
            get => _mvaAppOneCustomDisplayName;
            set
            {
                if (_mvaAppOneCustomDisplayName != value)
                {
                    _mvaAppOneCustomDisplayName = value;
                    onPropertyChanged(nameof(MvaAppOneCustomDisplayName));
                }
            }
        }

        public string MvaAppOneCustomGuid
        {
            get => _mvaAppOneCustomGuid;
            set
            {
                if (_mvaAppOneCustomGuid != value)
                {
                    _mvaAppOneCustomGuid = value;
                    onPropertyChanged(nameof(MvaAppOneCustomGuid));
                }
            }
        }

        public string MvaAppTwoCustomDisplayName
        {
            get => _mvaAppTwoCustomDisplayName;
            set
            {
                if (_mvaAppTwoCustomDisplayName != value)
                {
                    _mvaAppTwoCustomDisplayName = value;
                    onPropertyChanged(nameof(MvaAppTwoCustomDisplayName));
                }
            }
        }

        public string MvaAppTwoCustomGuid
        {
            get => _mvaAppTwoCustomGuid;
            set
            {
                if (_mvaAppTwoCustomGuid != value)
                {
                    _mvaAppTwoCustomGuid = value;
                    onPropertyChanged(nameof(MvaAppTwoCustomGuid));
                }
            }
        }
        
        public string MvaAppThreeCustomDisplayName
        {
            get => _mvaAppThreeCustomDisplayName;
            set
            {
                if (_mvaAppThreeCustomDisplayName != value)
                {
                    _mvaAppThreeCustomDisplayName = value;
                    onPropertyChanged(nameof(MvaAppThreeCustomDisplayName));
                }
            }
        }

        public string MvaAppThreeCustomGuid
        {
            get => _mvaAppThreeCustomGuid;
            set
            {
                if (_mvaAppThreeCustomGuid != value)
                {
                    _mvaAppThreeCustomGuid = value;
                    onPropertyChanged(nameof(MvaAppThreeCustomGuid));
                }
            }
        }

        #endregion

        #region Config Properties

        // readonly
        public CultureInfo[] Lcids
        {
            get
            {
                if (_lcids == null)
                {
                    // Filled on first read and then reused. setupLcidFromCurrentConfig reads
                    // _lcids directly, which works only because it calls this getter first.
                    _lcids = _cultureInfoHolder.CultureInfos.ToArray();
                }

                return _lcids;
            }
        }

        // readonly
        public KeywordActivationModel[] KeywordActivationModels
        {
            get
            {
                if (_keywordActivationModels == null)
                {
                    // Snapshotted once so the index stored by a combo box keeps pointing at the
                    // same model for the lifetime of the view model.
                    _keywordActivationModels = _keywordActivationModelHelper.KeywordActivationModels.ToArray();
                }

                return _keywordActivationModels;
            }
        }

        // readonly
        public KeywordActivationModel[] CortanaKeywordActivationModels
        {
            get
            {
                if (_cortanaKeywordActivationModels == null)
                {
                    // Kept as a separate cache from the test app models, because Cortana
                    // selections index only into this list.
                    _cortanaKeywordActivationModels= _keywordActivationModelHelper.CortanaKeywordActivationModels.ToArray();
                }

                return _cortanaKeywordActivationModels;
            }
        }

        // visibilies
        public Visibility CommonAppConfigurationControlsVisibility =>
            UseProductionApps ? Visibility.Hidden : Visibility.Visible;

        // Language
        public Visibility CustomLanguageTextBoxVisibility =>
            !UseProductionApps && UseCustomLanguage ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Example: with UseProductionApps false and UseCustomLanguage true, the text box is
        /// Visible and this combo box is Hidden. With production apps on, both are Hidden.
        /// </summary>
        public Visibility LanguageComboBoxVisibility =>
            !UseProductionApps && !UseCustomLanguage ? Visibility.Visible : Visibility.Hidden;

        // KAM
        public Visibility MvaApplicationOneModelComboBoxVisibility =>
            !UseProductionApps && !MvaAppOneUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Each test app has a combo box and custom model pair driven by its UseCustomModel flag.
        /// Exactly one of the pair is visible in test mode, and neither is visible in production
        /// mode.
        /// </summary>
        public Visibility MvaAppOneCustomModelVisibility =>
            !UseProductionApps && MvaAppOneUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        public Visibility MvaApplicationTwoModelComboBoxVisibility =>
            !UseProductionApps && !MvaAppTwoUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        public Visibility MvaAppTwoCustomModelVisibility =>
            !UseProductionApps && MvaAppTwoUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        public Visibility MvaApplicationThreeModelComboBoxVisibility =>
            !UseProductionApps && !MvaAppThreeUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        public Visibility MvaAppThreeCustomModelVisibility =>
            !UseProductionApps && MvaAppThreeUseCustomModel ? Visibility.Visible : Visibility.Hidden;

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Builds all three commands in one place. Each one wraps a lambda through the base
        /// createCommand together with a label.
        /// </summary>
        private void prepareAppsConfigurationCommands()
        {
            GetAppsConfigurationInfo = createGetAppsConfigurationInfoCommand();
            GetCurrentAppsConfig = createGetCurrentAppsConfigCommand();
            UpdateAppsConfig = createUpdateAppsConfigCommand();
        }

        private ICommand createGetAppsConfigurationInfoCommand()
        {
            return createCommand("Get apps configuration info", () =>
            {
                // Shows static help text only. It does not touch any view model state.
                MessageBox.Show(
                    "Using test apps - this option allows user to setup test apps to detect phrases. To achieve it AAR config file and ForceUseAarConfig reg are properly set. Optionaly Cortana app can be setup to handle Cortana or HeyCortana phrase. Every test app can handle single Keyword Activation Model (phrase). Each model must use the same language." +
                    Environment.NewLine + Environment.NewLine +
                    "Use prod apps - this option sets ForceUseAarConfig reg to 0 and allows to use original prod apps like Cortana, Alexa etc. When this option is chosen AAR Config file is not used and test apps cannot detect any phrase." +
                    Environment.NewLine + Environment.NewLine +
                    "REMEMBER TO CLICK UPDATE BUTTON AFTER CHANGING CONFIGURATION (AND WAIT FOR UPDATE PROCESS TO FINISH)", "MVA apps configuration info");
            });
        }

        private ICommand createGetCurrentAppsConfigCommand()
        {
            return createCommand("Get current apps config", () =>
            {
                // Reads the stored configuration context. It carries the production flag and, for
                // test mode, the list of per-app configurations.
                var currentAppsConfigurationContext = _appsConfigService.GetAppsConfiguration();

                UseProductionApps = currentAppsConfigurationContext.UseProductionApps;
                // In production mode, loading stops here, so every other field keeps whatever the
                // form already held.
                if (UseProductionApps)
                {
                    return;
                }

                // Loading is abandoned before any field changes if validation fails, so the form
                // is never left half loaded.
                if (!_modelsConfigValidator.ValidateModelsConfiguration(currentAppsConfigurationContext.AppsConfiguration, true))
                {
                    _loggerService.Log("Getting current MVA apps configuration failed. Invalid configuration file",
                        MessageSeverity.Error);
                    return;
                }

                // The language is set up first, from the first entry of the list. Each app step
                // then looks up its own entry by the runtime type of Application.
                setupLcidFromCurrentConfig(currentAppsConfigurationContext.AppsConfiguration);
                setupCortanaAppFromCurrentConfig(currentAppsConfigurationContext.AppsConfiguration);
                setupMvaAppOneFromCurrentConfig(currentAppsConfigurationContext.AppsConfiguration);
                setupMvaAppTwoFromCurrentConfig(currentAppsConfigurationContext.AppsConfiguration);
                setupMvaAppThreeFromCurrentConfig(currentAppsConfigurationContext.AppsConfiguration);
            });
        }

        private ICommand createUpdateAppsConfigCommand()
        {
            return createCommand("Update apps configuration", () =>
            {
                // Nothing is built or written unless the user answers Yes in the warning dialog.
                var shouldUpdateConfiguration = printUpdatingConfigWarningMessageBox() == MessageBoxResult.Yes;
                if (!shouldUpdateConfiguration)
                {
                    return;
                }

                // The production flag is always sent. AppsConfiguration is set only in test mode,
                // so a production update carries just the flag.
                var appConfigurationContext = new AppConfigurationContext()
                {
                    UseProductionApps = UseProductionApps
                };

                if (!UseProductionApps)
                {
                    var appsConfiguration = createAppsConfigurationFromUI();
                    if (appsConfiguration == null)
                    {
                        // A null result means building from the UI failed and the reason was
                        // already logged, so no update is sent and no finished message is shown.
                        return;
                    }

                    appConfigurationContext.AppsConfiguration = appsConfiguration;
                }

                // The finished message appears once this call returns. It is skipped if the call
                // throws.
                _appsConfigService.SetupNewConfiguration(appConfigurationContext);
                MessageBox.Show("Updating MVA apps configuration finished");
            });
        }

        private void setupLcidFromCurrentConfig(IEnumerable<MvaAppConfiguration> currentSetup)
        {
            // All apps share one language, so the culture is taken from the first configuration's
            // model only.
            var language = currentSetup.First().Model.CultureInfo;
            // Matching is by LCID number, not by object identity, so a culture created elsewhere
            // still finds its entry in the list.
            var readLcid = Lcids.FirstOrDefault(x => x.LCID == language.LCID);
            if (readLcid == null)
            {
                // When the stored LCID is missing from the list, the form switches to custom
                // language mode and shows the number as text. For example, an LCID of 1234 becomes
                // the text "1234".
                UseCustomLanguage = true;
                CustomLanguageText = language.LCID.ToString();
                return;
            }

            UseCustomLanguage = false;
            // The _lcids field is safe to use here because the Lcids getter on the earlier line
            // has already filled it.
            LcidSeletedIndex = Array.IndexOf(_lcids, readLcid);
        }

        private void setupCortanaAppFromCurrentConfig(IEnumerable<MvaAppConfiguration> currentSetup)
        {
            // The Cortana entry is found by type test on Application. If no entry exists, the
            // Cortana checkbox is cleared.
            var cortanaAppConfig = currentSetup.FirstOrDefault(x => x.Application is CortanaAppInfo);
            if (cortanaAppConfig == null)
            {
                UseCortanaApp = false;
                return;
            }

            UseCortanaApp = true;
            // Models are matched by Guid against the Cortana list only.
            var readKam = CortanaKeywordActivationModels.FirstOrDefault(x => x.Guid == cortanaAppConfig.Model.Guid);
            if (readKam == null)
            {
                // An unknown Cortana model is logged and the previous CortanaSelectedModelIndex
                // stays as it was. Cortana has no custom model fallback.
                _loggerService.Log("Invalid Cortana app model found in aar config file", MessageSeverity.Error);
                return;
            }

            CortanaSelectedModelIndex = Array.IndexOf(CortanaKeywordActivationModels, readKam);
        }

        private void setupMvaAppOneFromCurrentConfig(IEnumerable<MvaAppConfiguration> currentSetup)
        {
            // Same pattern as Cortana, but keyed on MvaApplicationOneInfo and matched against the
            // shared KeywordActivationModels list.
            var mvaAppOneConfig = currentSetup.FirstOrDefault(x => x.Application is MvaApplicationOneInfo);
            if (mvaAppOneConfig == null)
            {
                UseMvaAppOne = false;
                return;
            }

            UseMvaAppOne = true;
            var readKam = KeywordActivationModels.FirstOrDefault(x => x.Guid == mvaAppOneConfig.Model.Guid);
            if (readKam == null)
            {
                // A guid not found in the known models puts the app into custom model mode and
                // copies the stored name and guid into the text fields, so saving again reproduces
                // it.
                MvaAppOneUseCustomModel = true;
                MvaAppOneCustomDisplayName = mvaAppOneConfig.Model.DisplayName;
                MvaAppOneCustomGuid = mvaAppOneConfig.Model.Guid;
                return;
            }

            // The custom flag is cleared explicitly so a previously loaded custom state does not
            // hide the combo box selection.
            MvaAppOneUseCustomModel = false;
            MvaAppOneSelectedModelIndex = Array.IndexOf(KeywordActivationModels, readKam);
        }

        private void setupMvaAppTwoFromCurrentConfig(IEnumerable<MvaAppConfiguration> currentSetup)
        {
            // Mirrors the app one logic for MvaApplicationTwoInfo, with its own flags, index and
            // text fields.
            var mvaAppTwoConfig = currentSetup.FirstOrDefault(x => x.Application is MvaApplicationTwoInfo);
            if (mvaAppTwoConfig == null)
            {
                UseMvaAppTwo = false;
                return;
            }

            UseMvaAppTwo = true;
            var readKam = KeywordActivationModels.FirstOrDefault(x => x.Guid == mvaAppTwoConfig.Model.Guid);
            if (readKam == null)
            {
                MvaAppTwoUseCustomModel = true;
                MvaAppTwoCustomDisplayName = mvaAppTwoConfig.Model.DisplayName;
                MvaAppTwoCustomGuid = mvaAppTwoConfig.Model.Guid;
                return;
            }

            MvaAppTwoUseCustomModel = false;
            MvaAppTwoSelectedModelIndex = Array.IndexOf(KeywordActivationModels, readKam);
        }

        private void setupMvaAppThreeFromCurrentConfig(IEnumerable<MvaAppConfiguration> currentSetup)
        {
            // Mirrors the app one logic for MvaApplicationThreeInfo, with its own flags, index and
            // text fields.
            var mvaAppThreeConfig = currentSetup.FirstOrDefault(x => x.Application is MvaApplicationThreeInfo);
            if (mvaAppThreeConfig == null)
            {
                UseMvaAppThree = false;
                return;
            }

            UseMvaAppThree = true;
            var readKam = KeywordActivationModels.FirstOrDefault(x => x.Guid == mvaAppThreeConfig.Model.Guid);
            if (readKam == null)
            {
                MvaAppThreeUseCustomModel = true;
                MvaAppThreeCustomDisplayName = mvaAppThreeConfig.Model.DisplayName;
                MvaAppThreeCustomGuid = mvaAppThreeConfig.Model.Guid;
                return;
            }

            MvaAppThreeUseCustomModel = false;
            MvaAppThreeSelectedModelIndex = Array.IndexOf(KeywordActivationModels, readKam);
        }

        private MessageBoxResult printUpdatingConfigWarningMessageBox()
        {
            // The warning text adds a test mode paragraph only when UseProductionApps is false.
            // The Yes and No buttons decide whether the update command continues.
            return MessageBox.Show(
                "Updating configuration may change Windows Registry values." +
                (UseProductionApps ? string.Empty : " Using test apps forces using AarConfig file and may cause prod apps (like Alexa4PC) problems with phrase detection (Cortana may still work if you check it in configuration). You can always reverse this by updating configuration to use production apps.") +
                Environment.NewLine + Environment.NewLine +
                "Are you sure that you want to update configuration?", "Warning", MessageBoxButton.YesNo);
        }

        private IEnumerable<MvaAppConfiguration> createAppsConfigurationFromUI()
        {
            // The language is resolved first because every app model gets the same CultureInfo. If
            // the language fails, no app configs are built.
            var language = getLcidToConfigUpdate();
            if (language == null)
            {
                return null;
            }

            // Entries are added in a fixed order: Cortana, then apps one, two and three, for each
            // enabled checkbox. A failed build adds null instead of skipping.
            var resultConfigs = new List<MvaAppConfiguration>();
            if (UseCortanaApp)
            {
                resultConfigs.Add(getCortanaMvaAppConfig(language));
            }

            if (UseMvaAppOne)
            {
                resultConfigs.Add(getMvaAppOneConfig(language));
            }

            if (UseMvaAppTwo)
            {
                resultConfigs.Add(getMvaAppTwoConfig(language));
            }

            if (UseMvaAppThree)
            {
                resultConfigs.Add(getMvaAppThreeConfig(language));
            }

            // The null check runs before the empty check. For example, Cortana enabled with index
            // -1 gives a list of one null entry, which is reported as invalid rather than as no
            // app chosen.
            if (resultConfigs.Contains(null))
            {
                _loggerService.Log("At least one app config is invalid!", MessageSeverity.Error);
                return null;
            }

            // With all four checkboxes cleared the list is empty, and the save is refused.
            if (!resultConfigs.Any())
            {
                _loggerService.Log("No application chosen!", MessageSeverity.Error);
                return null;
            }

            return resultConfigs;
        }

        private CultureInfo getLcidToConfigUpdate()
        {
            // The text is parsed even when the custom language is off. In that case the parse
            // result is ignored.
            var resultLcidValid = int.TryParse(CustomLanguageText, out var customLcid);
            if (UseCustomLanguage && !resultLcidValid)
            {
                _loggerService.Log("Invalid custom language - must be an uint value!", MessageSeverity.Error);
                return null;
            }

            // In custom mode, the CultureInfo is built from the parsed number with user overrides
            // disabled (false). Otherwise the combo box index is bounds-checked against Lcids, and
            // -1 or an out-of-range index yields null.
            var readLcid = UseCustomLanguage
                ? new CultureInfo(customLcid, false)
                : (LcidSeletedIndex >= 0 && LcidSeletedIndex < Lcids.Length
                    ? Lcids[LcidSeletedIndex]
                    : null);

            if (readLcid == null)
            {
                _loggerService.Log("Language is not chosen!", MessageSeverity.Error);
                return null;
            }

            return readLcid;
        }

        private MvaAppConfiguration getCortanaMvaAppConfig(CultureInfo language)
        {
            // The bounds check turns the default index of -1, or a stale index, into null so it is
            // logged instead of throwing.
            var cortanaModel = (CortanaSelectedModelIndex >= 0 &&
                               CortanaSelectedModelIndex < CortanaKeywordActivationModels.Length
                    ? CortanaKeywordActivationModels[CortanaSelectedModelIndex]
                    : null);

            if (cortanaModel == null)
            {
                _loggerService.Log("Cortana Keyword Activation Model is not selected!", MessageSeverity.Error);
                return null;
            }

            // Assigns the language onto the cached model instance itself, so the object held in
            // CortanaKeywordActivationModels carries the most recently saved culture.
            cortanaModel.CultureInfo = language;

            return new MvaAppConfiguration()
            {
                Application = new CortanaAppInfo(),
                Model = cortanaModel
            };
        }

        private MvaAppConfiguration getMvaAppOneConfig(CultureInfo language)
        {
            // The three test app builders differ only in which fields they pass and which app info
            // type they create. All of the logic lives in getMvaTestAppConfiguration.
            return getMvaTestAppConfiguration(language, MvaAppOneUseCustomModel, MvaAppOneCustomDisplayName,
                MvaAppOneCustomGuid, MvaAppOneSelectedModelIndex, new MvaApplicationOneInfo());
        }

        private MvaAppConfiguration getMvaAppTwoConfig(CultureInfo language)
        {
            return getMvaTestAppConfiguration(language, MvaAppTwoUseCustomModel, MvaAppTwoCustomDisplayName,
                MvaAppTwoCustomGuid, MvaAppTwoSelectedModelIndex, new MvaApplicationTwoInfo());
        }

        private MvaAppConfiguration getMvaAppThreeConfig(CultureInfo language)
        {
            return getMvaTestAppConfiguration(language, MvaAppThreeUseCustomModel, MvaAppThreeCustomDisplayName,
                MvaAppThreeCustomGuid, MvaAppThreeSelectedModelIndex, new MvaApplicationThreeInfo());
        }

        private MvaAppConfiguration getMvaTestAppConfiguration(CultureInfo language, bool useCustomModel,
            string displayName, string guid,
            int selectedModelIndex, IMvaAppInfo appInfo)
        {
            KeywordActivationModel kam;
            // A custom model is always a fresh object built from the text fields, so this branch
            // never produces null.
            if (useCustomModel)
            {
                kam = new KeywordActivationModel()
                {
                    DisplayName = displayName,
                    Guid = guid
                };
            }
            else
            {
                // Selecting from the shared list returns the cached instance. Two test apps with
                // the same index therefore receive the same model object.
                kam = (selectedModelIndex >= 0 && selectedModelIndex < KeywordActivationModels.Length
                    ? KeywordActivationModels[selectedModelIndex]
                    : null);
            }

            if (kam == null)
            {
                // The log message is prefixed with the app's ApplicationName so the user can tell
                // which of the three apps lacks a model.
                _loggerService.Log(appInfo.ApplicationName + " Keyword Activation Model is not selected!", MessageSeverity.Error);
                return null;
            }

            // Applies the shared language to the chosen model. For a list model, this changes the
            // cached instance as well.
            kam.CultureInfo = language;

            return new MvaAppConfiguration()
            {
                Application = appInfo,
                Model = kam
            };
        }

        #endregion
    }
}
