/*
 * Keeps a set of activations on disk, one subdirectory per activation under a root directory, each
 * holding config.json with the ActivationConfig and persistence.json with the activation data.
 * Create makes a directory named by a new GUID and writes both files. GetAll treats every
 * top-level subdirectory as an entry and reads its config. Delete takes an item's StorageId, which
 * is the persistence file path, and removes that file's whole directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public class PlainTextFileActivationsSetStorage : IActivationsSetStorage
    {
        private readonly string _rootDirectoryPath;

        private const string PersistenceFile = "persistence.json";
        private const string ConfigFile = "config.json";

        public PlainTextFileActivationsSetStorage(string rootDirectoryPath)
        {
            _rootDirectoryPath = rootDirectoryPath;
        }

        public Task<IEnumerable<ActivationsSetStorageItem>> GetAll()
        {
            var items = new List<ActivationsSetStorageItem>();

            // Every subdirectory is taken as an entry, so a directory without config.json makes
            // GetAll throw; a missing root directory throws DirectoryNotFoundException.
            var storageDirs = Directory.GetDirectories(_rootDirectoryPath, "*", SearchOption.TopDirectoryOnly);

            foreach (var storageDirPath in storageDirs)
            {
                var storageDir = new DirectoryInfo(storageDirPath);
                var config = ReadActivationConfig(storageDir);
                // Building the storage creates persistence.json if it is missing.
                var storage = new PlainTextFileActivationStorage(Path.Combine(storageDir.FullName, PersistenceFile));

                items.Add(new ActivationsSetStorageItem(config, storage));
            }

            return Task.FromResult<IEnumerable<ActivationsSetStorageItem>>(items);
        }

        public Task<ActivationsSetStorageItem> Create(ActivationConfig config)
        {
            var storageId = Guid.NewGuid().ToString();
            var directoryPath = Path.Combine(_rootDirectoryPath, storageId);

            Directory.CreateDirectory(directoryPath);
            // The config is written with default JSON settings, the same ones ReadActivationConfig
            // uses to read it back.
            File.WriteAllText(Path.Combine(directoryPath, ConfigFile), JsonConvert.SerializeObject(config));

            var persistenceFilePath = Path.Combine(directoryPath, PersistenceFile);
            // Closing the created file releases its handle before the storage constructor opens
            // the same path.
            File.Create(persistenceFilePath).Close();
            var plainTestFileActivationStorage = new PlainTextFileActivationStorage(persistenceFilePath);

            var item = new ActivationsSetStorageItem(config, plainTestFileActivationStorage);

            return Task.FromResult(item);
        }

        public Task Delete(string storageId)
        {
            // storageId must be the path of an existing persistence file, as given by that
            // storage's StorageId; anything else throws ArgumentException.
            if (!File.Exists(storageId))
            {
                throw new ArgumentException($"File {storageId} does not exist");
            }

            var fileInfo = new FileInfo(storageId);

            var activationStorageDir = fileInfo.Directory?.FullName;
            if (activationStorageDir != null)
            {
                // The recursive delete removes config.json, persistence.json and anything else in
                // the activation's directory.
                Directory.Delete(activationStorageDir, true);
            }

            return Task.FromResult(0);
        }

        private static ActivationConfig ReadActivationConfig(FileSystemInfo activationDirectory)
        {
            var activationConfigFile = Path.Combine(activationDirectory.FullName, ConfigFile);

            if (!File.Exists(activationConfigFile))
            {
                throw new InvalidOperationException("Configuration file not found in directory " + activationDirectory.FullName);
            }

            var json = File.ReadAllText(activationConfigFile);

            return JsonConvert.DeserializeObject<ActivationConfig>(json);
        }
    }
}
