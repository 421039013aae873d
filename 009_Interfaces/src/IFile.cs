namespace Interfaces
{
}
