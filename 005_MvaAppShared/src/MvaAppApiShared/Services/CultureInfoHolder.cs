/*
 * Turns each keyword-activation LCID into a CultureInfo without user overrides; each enumeration
 * creates new objects.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Services
{
    public class CultureInfoHolder : ICultureInfoHolder
    {
        public IEnumerable<CultureInfo> CultureInfos =>
            MvaConsts.KeywordActivationLcids.Select(x => new CultureInfo(x, false));
    }
}
