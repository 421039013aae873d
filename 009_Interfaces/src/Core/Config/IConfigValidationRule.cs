/*
 * A single check applied to a whole IConfig, so validation can be split into separate rules.
 */
namespace Interfaces.Core.Config
{
    public interface IConfigValidationRule
    {
        void Validate(IConfig config);
    }
}
