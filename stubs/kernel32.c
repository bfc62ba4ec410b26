/*
 * Stand-in for the parts of the Windows kernel32.dll that EaiPortServer calls; it is not Windows.
 * Mono maps every kernel32.dll import to the running process, so this library is put into the
 * process with LD_PRELOAD. LoadLibrary opens a shared object (dlopen) and GetProcAddress finds an
 * export in it (dlsym).
 */
#include <dlfcn.h>

void *LoadLibrary(const char *file_name)
{
    return dlopen(file_name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return dlsym(module, proc_name);
}
