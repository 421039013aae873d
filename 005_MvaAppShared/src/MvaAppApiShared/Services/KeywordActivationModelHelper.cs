/*
 * Builds KeywordActivationModel objects from the display-name and GUID tables in MvaConsts,
 * producing a new list on every property read.
 */
using System.Collections.Generic;
using System.Linq;
using MvaAppApiShared.Settings;
using MvaAppShared.Helpers;

namespace MvaAppApiShared.Services
{
    public class KeywordActivationModelHelper : IKeywordActivationModelHelper
    {
        #region IKeywordActivationModelHelper members

        public IEnumerable<KeywordActivationModel> KeywordActivationModels =>
            createModels(MvaConsts.KeywordActivationModels);

        public IEnumerable<KeywordActivationModel> CortanaKeywordActivationModels =>
            createModels(MvaConsts.CortanaKeywordActivationModels);

        #endregion

        #region Private methods

        private static IEnumerable<KeywordActivationModel> createModels(IEnumerable<(string DisplayName, string Guid)> models)
        {
            // ToArray takes a snapshot, so a caller can set CultureInfo on these models without
            // affecting other reads.
            return models.Select(x => new KeywordActivationModel() { DisplayName = x.DisplayName, Guid = x.Guid }).ToArray();
        }

        #endregion
    }
}
