// Plain stand-in for the Lotus Notes client (the Domino COM objects), a host program that can't run here. The
// session initialises, reports a version, and a database is a file at the path the code gives.
using System;
using System.IO;

namespace Domino
{
    public enum ACLLEVEL
    {
        ACLLEVEL_NOACCESS = 0,
        ACLLEVEL_DEPOSITOR = 1,
        ACLLEVEL_READER = 2,
        ACLLEVEL_AUTHOR = 3,
        ACLLEVEL_EDITOR = 4,
        ACLLEVEL_DESIGNER = 5,
        ACLLEVEL_MANAGER = 6,
    }

    public class NotesSessionClass
    {
        public string NotesVersion { get; private set; }

        public void Initialize(string password)
        {
            NotesVersion = "Release 9.0.1";
        }

        public NotesDatabase GetDatabase(string server, string dbFile, bool createOnFail)
        {
            return new NotesDatabase(dbFile);
        }
    }

    public class NotesDatabase
    {
        public NotesDatabase(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public NotesDatabase CreateFromTemplate(string server, string dbFile, bool inherit, int maxSize)
        {
            File.WriteAllText(dbFile.Replace('\\', Path.DirectorySeparatorChar), string.Empty);
            return new NotesDatabase(dbFile);
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
        }
    }
}
