/*
 * Clears an object's state and round-trips that state through a JSON string.
 */
namespace Rentetor.Tools
{
    public interface ISaveable
    {
        void Clear();

        /// <returns>json</returns>
        string Serialize();

        void Deserialize(string json);
    }
}
