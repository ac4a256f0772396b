// Stands in for the outside database library (Vector.COMdbLib): opens an LDF text as a database.
using System.Collections.Generic;
using System.Linq;

namespace Vector.COMdbLib
{
    /// <summary>
    /// A problem found while reading: error or warning, code, 1-based line, text and the object
    /// concerned.
    /// </summary>
    public class DatabaseMessage
    {
        public bool IsError;
        public uint Code;
        public int Line;
        public string Description;
        public string Source;
    }

    /// <summary>
    /// Reads LDF text into a database.
    /// </summary>
    public static class LDFDatabaseReader
    {
        /// <summary>
        /// Reads the text; the problems found are added to messages. Gives null when no database
        /// can be opened (the text does not start with LIN_description_file).
        /// </summary>
        public static IDatabase Read(string text, List<DatabaseMessage> messages)
        {
            List<DatabaseMessage> found = new List<DatabaseMessage>();
            IDatabase database = new LDFParser(LDFTokenizer.Tokenize(text ?? string.Empty, found), found).Read();
            if (database != null)
            {
                messages.AddRange(found.OrderBy(message => message.Line));
            }
            return database;
        }
    }
}
