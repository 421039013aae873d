/*
 * Declares an empty class with no members.
 */
namespace API_Dynamic
{
    class RadioManager
    {
    }
}
