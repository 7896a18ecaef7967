// Replacement for Aspose.Email's Storage.Pst (PersonalStorage, FolderInfo, FileFormatVersion) with
// the members this program calls. COMPILE-LEVEL ONLY for now: creating a store throws
// NotSupportedException until the plain stand-in file format is written.
using System;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Ansi,
        Unicode
    }

    /// <summary>A personal store file.</summary>
    public class PersonalStorage : IDisposable
    {
        private PersonalStorage() { }

        /// <summary>Creates a new store file. Not implemented yet.</summary>
        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            throw new NotSupportedException("PST output is not implemented yet in the Aspose.Email replacement.");
        }

        public StoreInfo Store { get; } = new StoreInfo();

        public FolderInfo RootFolder { get; private set; }

        public void Dispose() { }
    }

    /// <summary>The store's own properties.</summary>
    public class StoreInfo
    {
        public string DisplayName { get; private set; }

        public void ChangeDisplayName(string displayName)
        {
            DisplayName = displayName;
        }
    }

    /// <summary>A folder of a store.</summary>
    public class FolderInfo
    {
        private FolderInfo() { }

        public string DisplayName { get; private set; }

        /// <summary>The direct subfolder of that name, or null. Not implemented yet.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            throw new NotSupportedException("PST output is not implemented yet in the Aspose.Email replacement.");
        }

        /// <summary>Adds a subfolder and returns it. Not implemented yet.</summary>
        public FolderInfo AddSubFolder(string name)
        {
            throw new NotSupportedException("PST output is not implemented yet in the Aspose.Email replacement.");
        }
    }
}
