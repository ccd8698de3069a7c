/*
 * Stores one activation's PersistentData as indented JSON in a single file whose path is also the
 * StorageId. The constructor creates a missing directory and the file up front and wraps any
 * failure in ArgumentException, so a bad path is reported when the storage is built rather than on
 * the first save. Load, Save and Clear do blocking file I/O and return completed tasks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public sealed class PlainTextFileActivationStorage : IActivationStorage
    {
        private readonly string _filePath;

        public PlainTextFileActivationStorage(string filePath)
        {
            try
            {
                var fileDirPath = Path.GetDirectoryName(filePath);
                if (fileDirPath != null && !Directory.Exists(fileDirPath))
                {
                    Directory.CreateDirectory(fileDirPath);
                }

                // Opening with OpenOrCreate and ReadWrite checks that the file can be written and
                // creates an empty file without changing an existing one.
                using (File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite)) { }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Provided file path '" + filePath + "' for storing activation data is invalid [" + ex.GetType().Name + "]", ex);
            }

            _filePath = filePath;
        }

        public string StorageId => _filePath;

        public Task<PersistentData> Load()
        {
            if (!File.Exists(_filePath))
            {
                return Task.FromResult(new PersistentData());
            }

            var json = File.ReadAllText(_filePath);
            var persistentData = JsonConvert.DeserializeObject<PersistentData>(json, JsonOptions.Default);

            // An empty file deserializes to null, which becomes a new empty object; this is also
            // how a file blanked by Clear loads.
            return Task.FromResult(persistentData ?? new PersistentData());
        }

        public Task Save(PersistentData persistentData)
        {
            var json = JsonConvert.SerializeObject(persistentData, Formatting.Indented, JsonOptions.Default);

            File.WriteAllText(_filePath, json);

            return Task.FromResult(true);
        }

        public Task Clear()
        {
            if (File.Exists(_filePath))
            {
                // Clear blanks the file rather than deleting it, so the path stays valid for later
                // saves.
                File.WriteAllText(_filePath, string.Empty);
            }

            return Task.FromResult(true);
        }
    }
}
