// Stand-in for the Gaming addin's native install handler (SystemAddinInstallerHandle.dll), a device-side component
// not in the code base. It exports the entry points the installer calls and keeps what it was told in the file
// "AddinInstallerHandle.state" beside itself: "Install <previous version>" or "Update <previous version>";
// Uninstall removes the file.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

static void StatePath(char *path, size_t size)
{
    Dl_info info;
    dladdr((void *)StatePath, &info);
    snprintf(path, size, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    char *name = slash ? slash + 1 : path;
    snprintf(name, size - (size_t)(name - path), "AddinInstallerHandle.state");
}

static void Record(const char *step, const char *previousVersion)
{
    char path[4096];
    StatePath(path, sizeof path);
    FILE *state = fopen(path, "w");
    if (state)
    {
        fprintf(state, "%s %s\n", step, previousVersion ? previousVersion : "");
        fclose(state);
    }
}

void Install(const char *previousVersion)
{
    Record("Install", previousVersion);
}

void Update(const char *previousVersion)
{
    Record("Update", previousVersion);
}

void Uninstall(void)
{
    char path[4096];
    StatePath(path, sizeof path);
    remove(path);
}
