/*
 * Factory contracts: a synchronous one that takes an argument, and asynchronous ones with or
 * without an argument.
 */
using System.Threading.Tasks;

namespace Interfaces
{
    /// <summary>
    /// Tobj is covariant and Yargs contravariant, so an IFactory&lt;string, object&gt; can be used
    /// where an IFactory&lt;object, string&gt; is expected.
    /// </summary>
    public interface IFactory<out Tobj, in Yargs>
    {
        Tobj Create(Yargs args);
    }


    public interface IFactoryAsync<Tobj>
    {
        Task<Tobj> CreateAsync();
    }

    public interface IFactoryAsync<Tobj, Yargs>
    {
        Task<Tobj> CreateAsync(Yargs args);
    }
}
