// Windows' credential store calls (advapi32 CredWriteW, CredReadW, CredDeleteW, CredFree) for 004's CredWorker
// under Mono on Linux. Each credential (type, target, user name, blob) is kept for the user in one file in
// ~/.config/Microsoft/Credentials (where Mono puts Windows' %APPDATA%\Microsoft\Credentials), named
// "<type>-<target>" (target letters lower-cased, as Windows matches targets without case; other characters as
// %xxxx). CredReadW hands out one block holding the CREDENTIALW (Windows' layout, UTF-16 strings) and its data;
// CredFree frees it. An absent target fails with last error ERROR_NOT_FOUND (1168). Comment and attributes are
// not kept.
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_NOT_FOUND 1168
#define ERROR_INVALID_PARAMETER 87

typedef struct
{
    uint32_t Flags;
    uint32_t Type;
    uint16_t *TargetName;
    uint16_t *Comment;
    uint32_t LastWrittenLow, LastWrittenHigh;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    uint16_t *TargetAlias;
    uint16_t *UserName;
} CREDENTIALW;

static uint32_t ByteLength(const uint16_t *text)
{
    uint32_t length = 0;
    while (text && text[length])
    {
        length++;
    }
    return length * 2;
}

// The credential's file; with create, its folders are made.
static int CredentialPath(char *path, size_t size, const uint16_t *target, uint32_t type, int create)
{
    int length = snprintf(path, size, "%s/.config/Microsoft/Credentials/", getenv("HOME"));
    for (char *slash = strchr(path + 1, '/'); create && slash; slash = strchr(slash + 1, '/'))
    {
        *slash = 0;
        mkdir(path, 0700);
        *slash = '/';
    }
    length += snprintf(path + length, size - length, "%u-", type);
    for (; *target && length < (int)size - 6; target++)
    {
        uint16_t c = *target;
        if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || c == '-' || c == '_')
            path[length++] = (char)c;
        else if (c >= 'A' && c <= 'Z')
            path[length++] = (char)(c - 'A' + 'a');
        else
            length += snprintf(path + length, size - length, "%%%04x", c);
    }
    path[length] = 0;
    return *target == 0;
}

int CredWriteW(const CREDENTIALW *credential, uint32_t flags)
{
    char path[4096];
    if (!credential || !credential->TargetName || !CredentialPath(path, sizeof path, credential->TargetName, credential->Type, 1))
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    FILE *file = fopen(path, "wb");
    if (!file)
    {
        return 0;
    }
    uint32_t header[4] = { credential->Persist, ByteLength(credential->TargetName), ByteLength(credential->UserName),
                           credential->CredentialBlob ? credential->CredentialBlobSize : 0 };
    fwrite(header, sizeof header, 1, file);
    fwrite(credential->TargetName, 1, header[1], file);
    fwrite(credential->UserName, 1, header[2], file);
    fwrite(credential->CredentialBlob, 1, header[3], file);
    return fclose(file) == 0;
}

int CredReadW(const uint16_t *target, uint32_t type, uint32_t flags, CREDENTIALW **credential)
{
    char path[4096];
    struct stat info;
    uint32_t header[4];
    FILE *file = target && CredentialPath(path, sizeof path, target, type, 0) ? fopen(path, "rb") : NULL;
    if (!file || fstat(fileno(file), &info) != 0 || fread(header, sizeof header, 1, file) != 1)
    {
        if (file)
        {
            fclose(file);
        }
        errno = ERROR_NOT_FOUND;
        return 0;
    }
    CREDENTIALW *read = calloc(1, sizeof(CREDENTIALW) + header[1] + header[2] + header[3] + 4);
    uint8_t *data = (uint8_t *)(read + 1);
    read->Type = type;
    read->Persist = header[0];
    read->TargetName = (uint16_t *)data;
    read->UserName = header[2] ? (uint16_t *)(data + header[1] + 2) : NULL;
    read->CredentialBlobSize = header[3];
    read->CredentialBlob = header[3] ? data + header[1] + header[2] + 4 : NULL;
    // FILETIME: 100 ns ticks since 1601.
    uint64_t written = ((uint64_t)info.st_mtime + 11644473600ULL) * 10000000ULL;
    read->LastWrittenLow = (uint32_t)written;
    read->LastWrittenHigh = (uint32_t)(written >> 32);
    size_t got = fread(read->TargetName, 1, header[1], file);
    got += fread(data + header[1] + 2, 1, header[2], file);
    got += fread(data + header[1] + header[2] + 4, 1, header[3], file);
    fclose(file);
    if (got != (size_t)header[1] + header[2] + header[3])
    {
        free(read);
        errno = ERROR_NOT_FOUND;
        return 0;
    }
    *credential = read;
    return 1;
}

int CredDeleteW(const uint16_t *target, uint32_t type, uint32_t flags)
{
    char path[4096];
    if (!target || !CredentialPath(path, sizeof path, target, type, 0) || remove(path) != 0)
    {
        errno = ERROR_NOT_FOUND;
        return 0;
    }
    return 1;
}

void CredFree(void *buffer)
{
    free(buffer);
}
