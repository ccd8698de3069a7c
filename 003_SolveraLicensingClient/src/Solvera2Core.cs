/*
 * Bridges managed code to the native Solvera2Core library through P/Invoke for device
 * fingerprinting, offline activation tokens and file storage of activation data. Each wrapper
 * preallocates a fixed-size buffer, lets the native function fill it and report the used length by
 * ref, then keeps only that many elements. Calls are routed through ExecuteAndHandleCoreError so
 * that failures reach callers as Solvera2CoreException. SecureActivationStorage adds JSON
 * persistence on top of SecureStorage, which holds the raw save, read, delete and folder-lookup
 * calls.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Storage;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// Facade over the native Solvera2Core library; every native call is wrapped so callers only
    /// ever see Solvera2CoreException.
    /// </summary>
    public static class Solvera2Core
    {
        /// <summary>
        /// Rethrows Solvera2CoreException unchanged so a specific message is not wrapped twice;
        /// any other exception is wrapped with errorMessage and kept as the inner exception.
        /// </summary>
        private static TRes ExecuteAndHandleCoreError<TRes>(Func<TRes> coreFunc, string errorMessage)
        {
            try
            {
                return coreFunc();
            }
            catch (Solvera2CoreException)
            {
                // A bare throw keeps the original stack trace and stops the general catch below
                // from wrapping an error that is already specific.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a marshalling error or a native library that cannot
                // be loaded, is wrapped with the caller's message and kept as the inner exception.
                throw new Solvera2CoreException(errorMessage, e);
            }
        }

        /// <summary>
        /// Produces a machine-identifying string from the native library, trimmed to the length the
        /// native side reports.
        /// </summary>
        public static class DeviceFingerprint
        {
            /// <summary>
            /// Capacity of the char buffer handed to the native call; because of the Take below,
            /// the result never exceeds this size.
            /// </summary>
            private const int MaxFingerprintLength = 100;
            
            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool generateDeviceFingerprint([Out] char[] sb, ref int dataLength);

            /// <summary>
            /// Throws Solvera2CoreException if the native call returns false or throws.
            /// </summary>
            public static string GenerateForCurrentMachine()
            {
                return ExecuteAndHandleCoreError(() =>
                {
                    var array = new char[MaxFingerprintLength];
                    // Starts at zero and is set by the native call to the number of characters
                    // written.
                    var activationRequestTokenLength = 0;

                    if (!generateDeviceFingerprint(array, ref activationRequestTokenLength))
                    {
                        throw new Solvera2CoreException("Failed to generate device fingerprint, core library returned false");
                    }
                
                    // Take keeps the first reported count of characters. A count above the buffer
                    // size yields the whole buffer, and a negative count yields an empty string.
                    return new string(array.Take(activationRequestTokenLength).ToArray());
                }, "Failed to generate device fingerprint");
            }
        }
        
        /// <summary>
        /// Turns a serialized payload into an offline activation request token, and turns a
        /// response token back into verified payload bytes. In both directions the AES key is
        /// passed as Base64 text and the RSA key as PEM text.
        /// </summary>
        public sealed class OfflineActivationTokenHandler : IOfflineActivationTokenHandler
        {
            /// <summary>
            /// Shared capacity for the outgoing token characters and for the decoded response
            /// bytes.
            /// </summary>
            private const int TokenBufferLength = 10000;

            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool generateActivationRequestToken(
                [Out] char[] token,
                ref int tokenLength,
                byte[] data,
                string encryptionKey,
                string accountKey);

            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool parseActivationResponseToken([Out] byte[] data,
                ref int dataLength,
                string token,
                string encryptionKey,
                string accountKey);

            public string GenerateOfflineActivationToken(byte[] serializedPayload, IAesKey aesKey, IPublicRsaKey rsaKey)
            {
                return ExecuteAndHandleCoreError(() =>
                {
                    var array = new char[TokenBufferLength];
                    // The native functions take keys as strings, so the AES key is sent as Base64
                    // and the public RSA key as PEM.
                    var aesKeyBase64 = aesKey.ToBase64String();
                    var rsaKeyPem = rsaKey.ExportToPem();
                    var activationRequestTokenLength = 0;

                    // The payload bytes are passed as they are; the native call fills array and
                    // reports the token length.
                    if (!generateActivationRequestToken(array, ref activationRequestTokenLength, serializedPayload, aesKeyBase64, rsaKeyPem))
                    {
                        throw new Solvera2CoreException("Failed to generate offline activation token, core library returned false");
                    }
                
                    return new string(array.Take(activationRequestTokenLength).ToArray());
                }, "Failed to generate offline activation token");
            }

            public byte[] DecryptAndVerifySignature(string encryptedToken, IAesKey aesKey, IPublicRsaKey rsaKey)
            {
                return ExecuteAndHandleCoreError(() =>
                {
                    var data = new byte[TokenBufferLength];
                    var aesKeyBase64 = aesKey.ToBase64String();
                    var rsaKeyPem = rsaKey.ExportToPem();
                    var activationResponseTokenLength = 0;

                    // The native result is a single bool, so a decryption failure and a signature
                    // failure arrive as the same exception.
                    if (!parseActivationResponseToken(data, ref activationResponseTokenLength, encryptedToken, aesKeyBase64, rsaKeyPem))
                    {
                        throw new Solvera2CoreException("Failed to decrypt and verify signature, core library returned false");
                    }
                
                    // Only the reported number of bytes is returned, which trims the unused tail
                    // of the buffer.
                    return data.Take(activationResponseTokenLength).ToArray();
                }, "Failed to decrypt and verify signature");
            }
        }
        
        /// <summary>
        /// Implements IActivationStorage over one file whose path must be absolute, storing the
        /// data as JSON through SecureStorage.
        /// </summary>
        public sealed class SecureActivationStorage : IActivationStorage
        {
            private readonly string _filePath;

            /// <summary>
            /// Private, so instances come only from WithFile or WithAppDirectory; a relative path
            /// throws ArgumentException.
            /// </summary>
            private SecureActivationStorage(string filePath)
            {
                _filePath = filePath;
                
                if (!System.IO.Path.IsPathRooted(filePath))
                {
                    throw new ArgumentException($"Provided file path '{filePath}' is not fully qualified", nameof(filePath));
                }
            }

            public static SecureActivationStorage WithFile(string filePath)
            {
                return new SecureActivationStorage(filePath);
            }
            
            /// <summary>
            /// Builds the path from a system folder resolved by the native library, then the app
            /// directory, then the file name. For example, folder C:\Data, directory MyApp and the
            /// default name give C:\Data\MyApp\.license. Path.Combine discards the earlier parts if
            /// appDirectory is itself rooted.
            /// </summary>
            public static SecureActivationStorage WithAppDirectory(PredefinedSystemFolder systemFolder, string appDirectory, string filename = ".license")
            {
                var appDataFolderPath = SecureStorage.GetSystemFolder(systemFolder);
                var licenseInfoFileFullPath = System.IO.Path.Combine(appDataFolderPath, appDirectory, filename);
                
                return new SecureActivationStorage(licenseInfoFileFullPath);
            }

            /// <summary>
            /// The full file path also serves as the storage identifier.
            /// </summary>
            public string StorageId => _filePath;

            /// <summary>
            /// The work runs synchronously, so native failures throw from Load itself rather than
            /// through the returned task.
            /// </summary>
            public Task<PersistentData> Load()
            {
                var dataFromFile = SecureStorage.Read(_filePath);
                
                // A missing file (null) and empty content both load as empty data instead of
                // failing.
                if (string.IsNullOrEmpty(dataFromFile))
                {
                    return Task.FromResult(PersistentData.Empty());
                }

                // A JSON literal null deserializes to null, which also falls back to empty data.
                var persistentData = JsonConvert.DeserializeObject<PersistentData>(dataFromFile, JsonOptions.Default) ?? PersistentData.Empty();

                return Task.FromResult(persistentData);
            }

            public Task Save(PersistentData persistentData)
            {
                // Uses the same settings as Load, so enums round-trip as camelCase strings.
                var dataToSave = JsonConvert.SerializeObject(persistentData, JsonOptions.Default);
                
                // Throws Solvera2CoreException if the JSON exceeds SecureStorage's length limit or
                // if the native save fails.
                SecureStorage.Save(dataToSave, _filePath);
                
                return Task.FromResult(true);
            }

            public Task Clear()
            {
                // Only an existing file reaches the native delete, so clearing when nothing was
                // saved does no native work.
                if (System.IO.File.Exists(_filePath))
                {
                    SecureStorage.Delete(_filePath);
                }

                return Task.FromResult(true);
            }
        }
        
        /// <summary>
        /// Thin wrappers over the native storage functions that turn a false return into
        /// Solvera2CoreException.
        /// </summary>
        internal static class SecureStorage
        {
            /// <summary>
            /// Save rejects longer strings, and Read allocates a buffer of this same size.
            /// </summary>
            private const int DataBufferLength = 10000;
            
            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool saveData(string secretData, string fullPath);
            
            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool readData([Out] char[] secretData, ref int length, string fullPath);
            
            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool deleteData(string fullPath);
            
            [DllImport("Solvera2Core", CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool getSystemFolder(PredefinedSystemFolder predefinedSystemFolder, [Out] char[] pathToFolder, ref int length);

            public static void Save(string data, string filePath)
            {
                // This check runs before the wrapper and throws directly: 10000 characters pass,
                // 10001 fail.
                if (data.Length > DataBufferLength)
                {
                    throw new Solvera2CoreException($"Data length is greater than {DataBufferLength} characters, current length is {data.Length}");
                }
                
                ExecuteAndHandleCoreError(() =>
                {
                    if (!saveData(data, filePath))
                    {
                        throw new Solvera2CoreException($"Failed to save data into the file '{filePath}', core library returned false");
                    }

                    return true;
                }, $"Failed to save data into the file '{filePath}'");
            }

            public static string Read(string filePath)
            {
                return ExecuteAndHandleCoreError(() =>
                {
                    var outputArray = new char[DataBufferLength];
                    var dataLength = 0;
                    // The native call fills outputArray and sets dataLength; the bool reports only
                    // whether the call succeeded.
                    var isSuccessCallResult = readData(outputArray, ref dataLength, filePath);

                    if (!isSuccessCallResult)
                    {
                        throw new Solvera2CoreException($"Failed to read data from the file '{filePath}', core library returned false");
                    }

                    // Zero length with a zero first character is read as no file and gives null.
                    // Zero length with any other first character gives an empty string.
                    // SecureActivationStorage.Load treats both results as empty data.
                    var isFileExists = dataLength != 0 || outputArray[0] != 0;
                    
                    return isFileExists ? new string(outputArray.Take(dataLength).ToArray()) : null;
                }, $"Failed to read data from the file '{filePath}'");
            }

            public static void Delete(string filePath)
            {
                ExecuteAndHandleCoreError(() =>
                {
                    if (!deleteData(filePath))
                    {
                        throw new Solvera2CoreException($"Failed to delete the file '{filePath}', core library returned false");
                    }

                    return true;
                }, $"Failed to delete the file '{filePath}'");
            }

            public static string GetSystemFolder(PredefinedSystemFolder predefinedSystemFolder)
            {
                return ExecuteAndHandleCoreError(() =>
                {
                    // Folder paths are limited to this many characters; a longer reported length
                    // is capped by Take.
                    var outputArray = new char[1024];
                    var dataLength = 0;

                    if (!getSystemFolder(predefinedSystemFolder, outputArray, ref dataLength))
                    {
                        throw new Solvera2CoreException($"Failed to get the system folder path for {predefinedSystemFolder}, core library returned false");
                    }

                    return new string(outputArray.Take(dataLength).ToArray());
                }, $"Failed to get the system folder path for {predefinedSystemFolder}");
            }
        }
    }
}
