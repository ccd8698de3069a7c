/*
 * Keeps an in-memory copy of one activation's PersistentData and writes the whole object through
 * an IActivationStorage on every change. Initialize must run first; until it has, every getter,
 * setter, Reload and Clear throws InvalidOperationException. Each setter changes one field, stamps
 * PersistedAt and LibVersion, then saves. Reload reads storage again and swaps in the new copy
 * only when its PersistedAt differs, so changes saved by another writer are picked up.
 */
using System;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Persistence.Storage;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Persistence
{
    internal sealed class Persistence : IPersistence
    {
        private readonly IActivationStorage _activationStorage;
        private readonly Services.IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Null until Initialize has run; AssertInitialized treats null as not initialized.
        /// </summary>
        private PersistentData _persistentData;

        public Persistence(IActivationStorage activationStorage, Services.IDateTimeProvider dateTimeProvider)
        {
            _activationStorage = activationStorage;
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Reads straight from the storage without checking initialization, so it works before
        /// Initialize.
        /// </summary>
        public string LocalStorageId => _activationStorage.StorageId;

        public string AccessToken
        {
            get
            {
                AssertInitialized();

                return _persistentData.AccessToken;
            }
        }

        public string ApiNonce
        {
            get
            {
                AssertInitialized();

                return _persistentData.ApiNonce;
            }
        }

        public ActivationStateData State
        {
            get
            {
                AssertInitialized();

                return _persistentData.ActivationState;
            }
        }

        public ActivationEntitlementData OfflineActivationEntitlement
        {
            get
            {
                AssertInitialized();

                return _persistentData.OfflineActivationEntitlement;
            }
        }

        public string OfflineActivationEncryptionKey
        {
            get
            {
                AssertInitialized();

                return _persistentData.OfflineActivationEncryptionKey;
            }
        }

        public async Task Initialize()
        {
            _persistentData = await _activationStorage.Load();
        }

        /// <summary>
        /// Returns true only when the stored copy carries a different PersistedAt. Example: memory
        /// stamped T1 and storage stamped T2 gives true and replaces the copy, while equal stamps
        /// return false and keep the current object.
        /// </summary>
        public async Task<bool> Reload()
        {
            AssertInitialized();

            var reloadedData = await _activationStorage.Load();

            if (reloadedData?.PersistedAt == _persistentData.PersistedAt)
            {
                return false;
            }

            _persistentData = reloadedData;

            return true;
        }

        /// <summary>
        /// Changes the held object and then saves it whole, so one Set call also writes any earlier
        /// unsaved change; the returned task is the storage save, so awaiting it waits for the
        /// write.
        /// </summary>
        public Task SetAccessToken(string accessToken)
        {
            AssertInitialized();

            _persistentData.AccessToken = accessToken;

            // Stamping before Save puts the new PersistedAt into the saved data, which is the
            // value Reload later compares against.
            SetInternalData();

            return _activationStorage.Save(_persistentData);
        }

        public Task SetApiNonce(string requestNonce)
        {
            AssertInitialized();

            _persistentData.ApiNonce = requestNonce;

            SetInternalData();

            return _activationStorage.Save(_persistentData);
        }

        public Task SetState(ActivationStateData state)
        {
            AssertInitialized();

            _persistentData.ActivationState = state;

            SetInternalData();

            return _activationStorage.Save(_persistentData);
        }

        public Task SetOfflineActivationEntitlement(ActivationEntitlementData entitlement)
        {
            AssertInitialized();

            _persistentData.OfflineActivationEntitlement = entitlement;

            SetInternalData();

            return _activationStorage.Save(_persistentData);
        }

        public Task SetOfflineEncryptionKey(string encryptionKey)
        {
            AssertInitialized();

            _persistentData.OfflineActivationEncryptionKey = encryptionKey;

            SetInternalData();

            return _activationStorage.Save(_persistentData);
        }

        public Task Clear()
        {
            AssertInitialized();

            // Resets the in-memory copy to an empty object rather than null, so the instance stays
            // initialized and usable after Clear.
            _persistentData = PersistentData.Empty();

            return _activationStorage.Clear();
        }

        /// <summary>
        /// Every setter calls this so that each save carries a fresh change marker and the library
        /// version that wrote it.
        /// </summary>
        private void SetInternalData()
        {
            _persistentData.PersistedAt = _dateTimeProvider.UtcNow;
            _persistentData.LibVersion = LibVersionProvider.Current;
        }

        private void AssertInitialized()
        {
            if (_persistentData == null)
            {
                throw new InvalidOperationException("Persistence not initialized");
            }
        }
    }
}
