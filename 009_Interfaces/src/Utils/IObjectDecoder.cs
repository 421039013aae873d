/*
 * Turns an object's data into a string.
 */
namespace Interfaces.Utils
{
    public interface IObjectDecoder
    {
        string DecodeObjData(object obj);
    }
}
