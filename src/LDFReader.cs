using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Reads an LDF file: its text model, the keyword catalogue, the database and the problems
    /// found while reading (ErrorText, in the layout that the basic checks 0, 20 and 21 parse).
    /// </summary>
    public class LDFReader
    {
        private StringBuilder errorText = new StringBuilder();
        private bool isInitialized;

        /// <summary>
        /// Text model of the file (root container)
        /// </summary>
        public Container Model { get; private set; }

        /// <summary>
        /// Catalogue of keywords, checks and definitions
        /// </summary>
        public XmlReader XmlReader { get; private set; }

        /// <summary>
        /// Database read from the file, null when it could not be opened
        /// </summary>
        public IDatabase DataBase { get; private set; }

        /// <summary>
        /// File problems and the messages of the database reader
        /// </summary>
        public StringBuilder ErrorText { get { return errorText; } }

        public bool IsInitialized { get { return isInitialized; } }

        public LDFReader(string path, string workingDir, string lang)
        {
            string text = null;
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                AddFileError(ex is FileNotFoundException || ex is DirectoryNotFoundException
                    ? CheckerResources.ErrorDescBasicFileNotFound : CheckerResources.ErrorDescFileOpenDataBase, path);
            }
            Read(text, path);
        }

        public LDFReader(Stream stream, string workingDir, string lang)
        {
            string text;
            using (StreamReader reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            Read(text, string.Empty);
        }

        /// <summary>
        /// Builds the model, loads the catalogue and opens the database; a missing text still
        /// gives an initialized reader so that check 0 reports the file problem.
        /// </summary>
        private void Read(string text, string source)
        {
            XmlReader = new XmlReader();
            Model = new Container(text ?? string.Empty);
            if (text != null)
            {
                List<DatabaseMessage> messages = new List<DatabaseMessage>();
                DataBase = LDFDatabaseReader.Read(text, messages);
                if (DataBase == null)
                {
                    AddFileError(CheckerResources.ErrorDescFileOpenDataBase, source);
                }
                else if (!(DataBase.DBNetwork is ILINBus))
                {
                    AddFileError(CheckerResources.ErrorDescBasicLINNetworkNotFount, source);
                }
                foreach (DatabaseMessage message in messages)
                {
                    errorText.AppendFormat("{0} (Code: {1}): line {2}:\n{3}: {4}\r\n\r\n",
                        message.IsError ? "Error" : "Warning", message.Code, message.Line, message.Description, message.Source);
                }
            }
            isInitialized = true;
        }

        private void AddFileError(string description, string source)
        {
            errorText.AppendFormat("{0}\n{1}: {2}\n\r\n\r\n", CheckerResources.ErrorPraefixFile, description, source);
        }

        public bool HasErrors()
        {
            return errorText.Length > 0;
        }

        /// <summary>
        /// Drops the read data; the reader is no longer initialized.
        /// </summary>
        public void Clear()
        {
            errorText.Clear();
            isInitialized = false;
        }

        /// <summary>
        /// Lets go of the database.
        /// </summary>
        public void Close()
        {
            DataBase = null;
        }
    }
}
