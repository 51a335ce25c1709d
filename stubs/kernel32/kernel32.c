// Windows' DLL loader calls (kernel32 LoadLibrary, GetProcAddress, FreeLibrary, SetDllDirectoryW) for code that
// runs under Mono on Linux, over dlopen/dlsym/dlclose; the backslashes of a Windows path become slashes.
// SetDllDirectoryW only answers success: a Linux library finds its own dependencies.
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    char *unixPath = strdup(path);
    for (char *c = unixPath; *c; c++)
    {
        if (*c == '\\')
        {
            *c = '/';
        }
    }
    void *module = dlopen(unixPath, RTLD_NOW);
    free(unixPath);
    return module;
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}

int SetDllDirectoryW(const void *path)
{
    return 1;
}
