/*
 * Turns a saved string back into an object of the requested type.
 */
namespace Base.Data
{
    public interface ISerializer
    {
        T RestoreFromString<T>(string objectData);
    }
}
