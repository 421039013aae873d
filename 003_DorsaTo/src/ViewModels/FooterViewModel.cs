using MvaAppApiShared.Info;
using MvaAppShared.Logging;
using System;

namespace DorsaTo.ViewModels
{
    public class FooterViewModel :
        ViewModelBase,
        IFooterViewModel
    {
        private readonly IMvaAppInfo _mvaAppInfo;

        private string _footprintText;

        public FooterViewModel(
            ILoggerService loggerService
            ,IMvaAppInfo mvaAppInfo)
            : base(
                  loggerService)
        {
            _mvaAppInfo = mvaAppInfo;
            logFootprintText();
        }

        public string FootprintText
        {
            get
            {
                if (_footprintText == null)
                {
                    _footprintText = getInitialValue();
                }

                return _footprintText;
            }
        }

        private string getInitialValue()
        {
            string buildType = "UNKNOWN";

            #if RELEASE
                buildType = "Release (signed)";
            #endif

            Version assemblyVersion = _mvaAppInfo.Version;
            return $"Intel SST | Version: {assemblyVersion.Major}.{assemblyVersion.Minor}.{assemblyVersion.Build}.{assemblyVersion.Revision} | Build type: {buildType}";
        }

        private void logFootprintText()
        {
            _loggerService.Log(FootprintText);
        }
    }
}
