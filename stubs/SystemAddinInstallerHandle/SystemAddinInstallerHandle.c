// Stand-in for the Gaming addin's native install handler (SystemAddinInstallerHandle.dll), a device-side component
// not in the code base. It exports the entry points the installer calls and keeps what it was told in the file
// "AddinInstallerHandle.state" beside itself: "Install <previous version>" or "Update <previous version>";
// Uninstall removes the file.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include "../PathBeside.h"

static void Record(const char *step, const char *previousVersion)
{
    char path[4096];
    PathBeside(path, sizeof path, "AddinInstallerHandle.state");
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
    PathBeside(path, sizeof path, "AddinInstallerHandle.state");
    remove(path);
}
