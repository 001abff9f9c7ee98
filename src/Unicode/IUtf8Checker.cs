using System.IO;

namespace Unicode
{
    /// @brief Utility to check if a file is an UTF-8 encoded file.
    public interface IUtf8Checker
    {

        /// Checks if a file is an UTF-8 encoded file.
        /// @param fileName The full path and name of the tested file.
        /// @return True if the file is an UTF-8 encoded file, otherwise false.
        /// If a parameter is not valid (ex: the file could not be found), it will also
        /// return false.
        bool Check(string fileName);
        /// Checks if a stream is an UTF-8 encoded stream.
        /// @param stream The stream to test.
        /// @return True if the stream is an UTF-8 encoded stream, otherwise false.
        /// If a parameter is not valid (ex: stream is null), it will also
        /// return false.
        bool IsUtf8(Stream stream);
    }
}
