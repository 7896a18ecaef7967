// Plain stand-in for Aspose.Email's Storage.Pst (PersonalStorage, StoreInfo, FolderInfo,
// FileFormatVersion) with the members this program calls. The PST format has no served package,
// so a store written here is not a PST: it is a zip file at the path the program gives, which any
// zip tool lists or extracts, laid out as
//   Inbox/Sub/            a directory entry for each folder, nested as the folders are
//   Inbox/Sub/000001.eml  an entry for each message added to that folder: its MIME text
//   .store                the store's display name (UTF-8), written when the store is closed
// A folder name's '%' and '/' are written as %25 and %2F. Messages go into the file as they are
// added (the file grows with them, so its size is real); the folder list is kept in memory while
// the store is open.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    /// <summary>A personal store file.</summary>
    public class PersonalStorage : IDisposable
    {
        /// <summary>The entry that holds the store's display name.</summary>
        private const string StoreEntryName = ".store";

        private FileStream file;
        private ZipArchive archive;
        private int messageCount;

        private PersonalStorage() { }

        /// <summary>Creates a new, empty store file at fileName, replacing any file there.</summary>
        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            var pst = new PersonalStorage();
            pst.file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            pst.archive = new ZipArchive(pst.file, ZipArchiveMode.Create);
            pst.RootFolder = new FolderInfo(pst, string.Empty, string.Empty);
            return pst;
        }

        public StoreInfo Store { get; } = new StoreInfo();

        public FolderInfo RootFolder { get; private set; }

        /// <summary>Writes one entry (content null for a folder) and pushes it to the file.</summary>
        internal void AddEntry(string name, Action<Stream> content)
        {
            if (archive == null) throw new ObjectDisposedException(nameof(PersonalStorage));
            using (Stream stream = archive.CreateEntry(name).Open())
                content?.Invoke(stream);
            file.Flush();
        }

        internal string NextMessageName(string folderPath)
        {
            messageCount++;
            return folderPath + messageCount.ToString("D6") + ".eml";
        }

        /// <summary>Writes the display name and closes the file.</summary>
        public void Dispose()
        {
            if (archive == null) return;
            byte[] name = Encoding.UTF8.GetBytes(Store.DisplayName ?? string.Empty);
            AddEntry(StoreEntryName, s => s.Write(name, 0, name.Length));
            archive.Dispose();
            archive = null;
        }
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
        private readonly PersonalStorage store;
        private readonly string entryPath;   // "" for the root, else the folder's entry name ending in '/'
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();

        internal FolderInfo(PersonalStorage store, string entryPath, string displayName)
        {
            this.store = store;
            this.entryPath = entryPath;
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        /// <summary>The direct subfolder of that name (case ignored, as in a PST), or null.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.Find(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a subfolder and returns it; a subfolder of that name must not exist yet.</summary>
        public FolderInfo AddSubFolder(string name)
        {
            if (GetSubFolder(name) != null) throw new InvalidOperationException("A folder named '" + name + "' already exists in '" + DisplayName + "'.");
            var folder = new FolderInfo(store, entryPath + name.Replace("%", "%25").Replace("/", "%2F") + "/", name);
            store.AddEntry(folder.entryPath, null);
            subFolders.Add(folder);
            return folder;
        }

        /// <summary>Adds the message to this folder and returns its entry name.</summary>
        public string AddMessage(MapiMessage message)
        {
            string name = store.NextMessageName(entryPath);
            store.AddEntry(name, message.SaveAsEml);
            return name;
        }
    }
}
