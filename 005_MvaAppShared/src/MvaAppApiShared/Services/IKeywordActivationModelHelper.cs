using System.Collections.Generic;
using MvaAppApiShared.Settings;

namespace MvaAppApiShared.Services
{
    public interface IKeywordActivationModelHelper
    {
        /// <summary>
        /// The models the test apps can use. Each call returns new objects with no language set.
        /// </summary>
        IEnumerable<KeywordActivationModel> KeywordActivationModels { get; }

        IEnumerable<KeywordActivationModel> CortanaKeywordActivationModels { get; }
    }
}
