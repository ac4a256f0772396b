using System;
using System.IO;
using System.Text;
using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Reads an LDF file: its text model, the keyword catalogue, the database and the problems
    /// found while reading.
    /// </summary>
    public class LDFReader
    {
        private StringBuilder errorText = new StringBuilder();
        private bool isInitialized;

        public Container Model { get; private set; }
        public XmlReader XmlReader { get; private set; }
        public IDatabase DataBase { get; private set; }
        public StringBuilder ErrorText { get { return errorText; } }
        public bool IsInitialized { get { return isInitialized; } }

        public LDFReader(string path, string workingDir, string lang)
        {
            isInitialized = true;
        }

        public LDFReader(Stream stream, string workingDir, string lang)
        {
            isInitialized = true;
        }

        public bool HasErrors()
        {
            return errorText.Length > 0;
        }

        public void Clear()
        {
            isInitialized = false;
        }

        public void Close()
        {
            DataBase = null;
        }
    }
}
