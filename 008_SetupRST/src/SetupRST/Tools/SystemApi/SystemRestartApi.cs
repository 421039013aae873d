using System;
using Interfaces.Core.Cim;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.SystemApi
{
    public class SystemRestartApi : ISystemRestartApi
    {
        private readonly ICimHelper _cimHelper;

        public SystemRestartApi(ICimHelper cimHelper)
        {
            _cimHelper = cimHelper;
        }

        /// <summary>
        /// True when Windows accepted the restart request; any failure means it did not.
        /// </summary>
        public bool RestartSystem()
        {
            try
            {
                _cimHelper.RestartSystem();
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
