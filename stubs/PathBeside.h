/* Shared by the native stand-ins that keep a file beside their own library (stubs/SmartSenseRpcClient,
   stubs/SystemAddinInstallerHandle): the path of the file named fileName in the folder of the library holding
   this code. Include after <dlfcn.h> (with _GNU_SOURCE), <stdio.h> and <string.h>. */
static void PathBeside(char *path, size_t size, const char *fileName)
{
    Dl_info info;
    dladdr((void *)PathBeside, &info);
    snprintf(path, size, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    char *name = slash ? slash + 1 : path;
    snprintf(name, size - (size_t)(name - path), "%s", fileName);
}
