/*
 * Lists driver packages by running pnputil with the enumerate arguments, capturing its text output
 * and handing it to the parser, so each call starts a new process.
 */
using System.Collections.Generic;
using MvaAppNetFrameworkShared.Models;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services
{
    public class PnpUtilDriversService : IDriversService
    {
        #region Private members

        private readonly IProcessHandler _processHandler;
        private readonly IPnpUtilOutputToDriverParser _pnpUtilOutputToDriverParser;

        #endregion

        #region Constructors

        public PnpUtilDriversService(IProcessHandler processHandler, IPnpUtilOutputToDriverParser pnpUtilOutputToDriverParser)
        {
            _processHandler = processHandler;
            _pnpUtilOutputToDriverParser = pnpUtilOutputToDriverParser;
        }

        #endregion

        #region IDriversService members

        public IEnumerable<Driver> GetDrivers()
        {
            // Blocks without a published name drop out in the parser; this method passes the
            // parser's result through unchanged.
            return _pnpUtilOutputToDriverParser.Parse(_processHandler.GetOutput(MvaConsts.PnpUtilFileName, MvaConsts.PnpUtilEnumDriversArguments));
        }

        #endregion
    }
}
