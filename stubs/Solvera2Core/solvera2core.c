/*
 * Stand-in for the native Solvera2Core library, which can't be had here. It exports the calls
 * that 003's Solvera2Core.cs declares, doing the work with OpenSSL's libcrypto:
 * - a device fingerprint: the SHA-256 hex digest of this machine's machine-id;
 * - offline tokens in the layout DotNetOfflineActivationTokenHandler uses: "001", base64 of the
 *   AES key encrypted with the tenant's RSA key (OAEP), base64 of the payload encrypted with the
 *   AES key (AES-256-CBC, fixed IV of 16 bytes of 32); a response token's decrypted bytes start
 *   with a 256-byte RSA SHA-256 signature of the rest, which must verify against the tenant key;
 * - secure storage: text kept AES-256-GCM encrypted in a file, with a key derived from the
 *   machine-id, so it reads back only on this machine;
 * - the user's and the public data folders.
 * Buffers come from Mono one byte per char; every call answers true on success.
 */
#include <errno.h>
#include <stdbool.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/rand.h>

#define TOKEN_VERSION "001"
#define SIGNATURE_BYTES 256
#define MAX_PAYLOAD (1 << 20)
#define STORAGE_NONCE 12
#define STORAGE_TAG 16

static const unsigned char AES_IV[16] = {32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32, 32};

/* Reads this machine's id; false when the machine has none. */
static bool read_machine_id(char *id, size_t size)
{
    const char *paths[] = {"/etc/machine-id", "/var/lib/dbus/machine-id"};
    for (size_t i = 0; i < sizeof(paths) / sizeof(paths[0]); i++) {
        FILE *file = fopen(paths[i], "r");
        if (file == NULL)
            continue;
        bool ok = fgets(id, (int)size, file) != NULL;
        fclose(file);
        if (ok) {
            id[strcspn(id, "\r\n")] = '\0';
            return id[0] != '\0';
        }
    }
    return false;
}

static void sha256(const void *data, size_t length, unsigned char digest[32])
{
    unsigned int digest_length = 32;
    EVP_Digest(data, length, digest, &digest_length, EVP_sha256(), NULL);
}

/* Copies text into a caller's buffer of capacity chars and reports its length. */
static bool give_text(char *buffer, int *length, int capacity, const char *text, size_t text_length)
{
    if (text_length > (size_t)capacity)
        return false;
    memcpy(buffer, text, text_length);
    if (text_length < (size_t)capacity)
        buffer[text_length] = '\0';
    *length = (int)text_length;
    return true;
}

bool generateDeviceFingerprint(char *buffer, int *length)
{
    char id[256];
    unsigned char digest[32];
    char hex[65];

    if (!read_machine_id(id, sizeof(id)))
        return false;
    sha256(id, strlen(id), digest);
    for (int i = 0; i < 32; i++)
        sprintf(hex + 2 * i, "%02x", digest[i]);
    return give_text(buffer, length, 100, hex, 64);
}

/* Base64 of data into out (which has room for 4 * ceil(length / 3) + 1 chars); returns its length. */
static int base64_encode(const unsigned char *data, int length, char *out)
{
    return EVP_EncodeBlock((unsigned char *)out, data, length);
}

/* Decodes base64 text; returns the byte count, or -1 when the text is not base64. */
static int base64_decode(const char *text, size_t text_length, unsigned char *out)
{
    if (text_length == 0 || text_length % 4 != 0)
        return -1;
    int length = EVP_DecodeBlock(out, (const unsigned char *)text, (int)text_length);
    if (length < 0)
        return -1;
    if (text[text_length - 1] == '=')
        length--;
    if (text[text_length - 2] == '=')
        length--;
    return length;
}

static EVP_PKEY *read_public_key(const char *pem)
{
    BIO *bio = BIO_new_mem_buf(pem, -1);
    EVP_PKEY *key = bio != NULL ? PEM_read_bio_PUBKEY(bio, NULL, NULL, NULL) : NULL;
    BIO_free(bio);
    return key;
}

static bool read_aes_key(const char *base64, unsigned char key[32])
{
    unsigned char decoded[64];
    size_t length = strlen(base64);
    if (length > 64 || base64_decode(base64, length, decoded) != 32)
        return false;
    memcpy(key, decoded, 32);
    return true;
}

/* AES-256-CBC with the fixed IV and PKCS#7 padding; returns the output length or -1. */
static int aes_cbc(bool encrypt, const unsigned char key[32], const unsigned char *in, int length, unsigned char *out)
{
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    int written = 0, last = 0;
    bool ok = ctx != NULL
        && EVP_CipherInit_ex(ctx, EVP_aes_256_cbc(), NULL, key, AES_IV, encrypt ? 1 : 0)
        && EVP_CipherUpdate(ctx, out, &written, in, length)
        && EVP_CipherFinal_ex(ctx, out + written, &last);
    EVP_CIPHER_CTX_free(ctx);
    return ok ? written + last : -1;
}

/* The payload arrives with no length: it is one JSON object, so it ends where that object closes. */
static size_t json_object_length(const unsigned char *data)
{
    int depth = 0;
    bool in_string = false, escaped = false;

    for (size_t i = 0; i < MAX_PAYLOAD && data[i] != '\0'; i++) {
        unsigned char c = data[i];
        if (in_string) {
            if (escaped)
                escaped = false;
            else if (c == '\\')
                escaped = true;
            else if (c == '"')
                in_string = false;
        } else if (c == '"') {
            in_string = true;
        } else if (c == '{') {
            depth++;
        } else if (c == '}' && --depth == 0) {
            return i + 1;
        }
    }
    return 0;
}

bool generateActivationRequestToken(char *token, int *tokenLength, const unsigned char *data,
                                    const char *encryptionKey, const char *accountKey)
{
    unsigned char aes_key[32];
    size_t data_length = json_object_length(data);
    EVP_PKEY *rsa_key = read_public_key(accountKey);
    EVP_PKEY_CTX *ctx = rsa_key != NULL ? EVP_PKEY_CTX_new(rsa_key, NULL) : NULL;
    unsigned char *encrypted_key = NULL, *encrypted_data = NULL;
    char *text = NULL;
    size_t encrypted_key_length = 0;
    bool ok = false;

    if (ctx == NULL || data_length == 0 || !read_aes_key(encryptionKey, aes_key)
        || EVP_PKEY_encrypt_init(ctx) <= 0
        || EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_OAEP_PADDING) <= 0
        || EVP_PKEY_encrypt(ctx, NULL, &encrypted_key_length, aes_key, 32) <= 0)
        goto done;

    encrypted_key = malloc(encrypted_key_length);
    encrypted_data = malloc(data_length + 16);
    text = malloc(3 + 4 * ((encrypted_key_length + data_length + 16) / 3 + 2) + 1);
    if (encrypted_key == NULL || encrypted_data == NULL || text == NULL
        || EVP_PKEY_encrypt(ctx, encrypted_key, &encrypted_key_length, aes_key, 32) <= 0)
        goto done;

    int encrypted_data_length = aes_cbc(true, aes_key, data, (int)data_length, encrypted_data);
    if (encrypted_data_length < 0)
        goto done;

    size_t length = strlen(strcpy(text, TOKEN_VERSION));
    length += base64_encode(encrypted_key, (int)encrypted_key_length, text + length);
    length += base64_encode(encrypted_data, encrypted_data_length, text + length);
    ok = give_text(token, tokenLength, 10000, text, length);

done:
    free(encrypted_key);
    free(encrypted_data);
    free(text);
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(rsa_key);
    return ok;
}

static bool verify_signature(EVP_PKEY *key, const unsigned char *signature, const unsigned char *data, size_t length)
{
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    bool ok = ctx != NULL
        && EVP_DigestVerifyInit(ctx, NULL, EVP_sha256(), NULL, key) == 1
        && EVP_DigestVerify(ctx, signature, SIGNATURE_BYTES, data, length) == 1;
    EVP_MD_CTX_free(ctx);
    return ok;
}

bool parseActivationResponseToken(unsigned char *data, int *dataLength, const char *token,
                                  const char *encryptionKey, const char *accountKey)
{
    unsigned char aes_key[32];
    size_t token_length = strlen(token), length = 0;
    char *clean = malloc(token_length + 1);
    unsigned char *encrypted = malloc(token_length + 1);
    unsigned char *decrypted = malloc(token_length + 16);
    EVP_PKEY *rsa_key = read_public_key(accountKey);
    bool ok = false;

    if (clean == NULL || encrypted == NULL || decrypted == NULL || rsa_key == NULL || !read_aes_key(encryptionKey, aes_key))
        goto done;

    for (size_t i = 0; i < token_length; i++) {
        if (strchr(" \t\r\n\f\v", token[i]) == NULL)
            clean[length++] = token[i];
    }
    clean[length] = '\0';
    if (length < 3 || strncmp(clean, TOKEN_VERSION, 3) != 0)
        goto done;

    int encrypted_length = base64_decode(clean + 3, length - 3, encrypted);
    int decrypted_length = encrypted_length < 0 ? -1 : aes_cbc(false, aes_key, encrypted, encrypted_length, decrypted);
    if (decrypted_length < SIGNATURE_BYTES || decrypted_length - SIGNATURE_BYTES > 10000)
        goto done;

    /* The licence check: the payload counts only when the tenant's key signed it. */
    if (!verify_signature(rsa_key, decrypted, decrypted + SIGNATURE_BYTES, decrypted_length - SIGNATURE_BYTES))
        goto done;

    memcpy(data, decrypted + SIGNATURE_BYTES, decrypted_length - SIGNATURE_BYTES);
    *dataLength = decrypted_length - SIGNATURE_BYTES;
    ok = true;

done:
    free(clean);
    free(encrypted);
    free(decrypted);
    EVP_PKEY_free(rsa_key);
    return ok;
}

/* The storage key: SHA-256 of a label and this machine's id. */
static bool storage_key(unsigned char key[32])
{
    char id[256], material[300];
    if (!read_machine_id(id, sizeof(id)))
        return false;
    int length = snprintf(material, sizeof(material), "Solvera2Core secure storage:%s", id);
    sha256(material, (size_t)length, key);
    return true;
}

/* Creates the folders above path, as mkdir -p does. */
static bool make_parent_folders(const char *path)
{
    char folder[4096];
    if (strlen(path) >= sizeof(folder))
        return false;
    strcpy(folder, path);
    for (char *slash = strchr(folder + 1, '/'); slash != NULL; slash = strchr(slash + 1, '/')) {
        *slash = '\0';
        if (mkdir(folder, 0700) != 0 && errno != EEXIST)
            return false;
        *slash = '/';
    }
    return true;
}

bool saveData(const char *secretData, const char *fullPath)
{
    unsigned char key[32], nonce[STORAGE_NONCE], tag[STORAGE_TAG];
    int length = (int)strlen(secretData), written = 0, last = 0;
    unsigned char *encrypted = malloc((size_t)length + 16);
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    FILE *file = NULL;
    bool ok = encrypted != NULL && ctx != NULL && storage_key(key) && RAND_bytes(nonce, sizeof(nonce)) == 1
        && EVP_EncryptInit_ex(ctx, EVP_aes_256_gcm(), NULL, key, nonce)
        && EVP_EncryptUpdate(ctx, encrypted, &written, (const unsigned char *)secretData, length)
        && EVP_EncryptFinal_ex(ctx, encrypted + written, &last)
        && EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_GET_TAG, STORAGE_TAG, tag)
        && make_parent_folders(fullPath)
        && (file = fopen(fullPath, "wb")) != NULL
        && fwrite(nonce, 1, sizeof(nonce), file) == sizeof(nonce)
        && fwrite(tag, 1, sizeof(tag), file) == sizeof(tag)
        && fwrite(encrypted, 1, (size_t)(written + last), file) == (size_t)(written + last);
    if (file != NULL && fclose(file) != 0)
        ok = false;
    EVP_CIPHER_CTX_free(ctx);
    free(encrypted);
    return ok;
}

bool readData(char *secretData, int *length, const char *fullPath)
{
    unsigned char key[32], header[STORAGE_NONCE + STORAGE_TAG];
    unsigned char encrypted[10000 + 16], decrypted[10000 + 16];
    int written = 0, last = 0;
    FILE *file = fopen(fullPath, "rb");

    if (file == NULL) {
        /* No file yet: nothing stored, which is not a failure. */
        secretData[0] = '\0';
        *length = 0;
        return errno == ENOENT;
    }

    size_t header_length = fread(header, 1, sizeof(header), file);
    size_t encrypted_length = fread(encrypted, 1, sizeof(encrypted), file);
    bool complete = feof(file);
    fclose(file);

    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    bool ok = complete && header_length == sizeof(header) && ctx != NULL && storage_key(key)
        && EVP_DecryptInit_ex(ctx, EVP_aes_256_gcm(), NULL, key, header)
        && EVP_DecryptUpdate(ctx, decrypted, &written, encrypted, (int)encrypted_length)
        && EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_SET_TAG, STORAGE_TAG, header + STORAGE_NONCE)
        && EVP_DecryptFinal_ex(ctx, decrypted + written, &last) == 1
        && give_text(secretData, length, 10000, (const char *)decrypted, (size_t)(written + last));
    EVP_CIPHER_CTX_free(ctx);
    return ok;
}

bool deleteData(const char *fullPath)
{
    return unlink(fullPath) == 0;
}

/* folder: 0 is the user's data folder, 1 the public one (PredefinedSystemFolder). */
bool getSystemFolder(int predefinedSystemFolder, char *pathToFolder, int *length)
{
    char path[1024];
    const char *xdg = getenv("XDG_DATA_HOME"), *home = getenv("HOME");

    if (predefinedSystemFolder == 1)
        snprintf(path, sizeof(path), "/usr/share");
    else if (predefinedSystemFolder == 0 && xdg != NULL && xdg[0] == '/')
        snprintf(path, sizeof(path), "%s", xdg);
    else if (predefinedSystemFolder == 0 && home != NULL)
        snprintf(path, sizeof(path), "%s/.local/share", home);
    else
        return false;
    return give_text(pathToFolder, length, 1024, path, strlen(path));
}
