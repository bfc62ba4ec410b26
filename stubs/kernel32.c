/*
 * Stand-in for the parts of the Windows kernel32.dll that EaiPortServer calls; it is not Windows.
 * Mono maps every kernel32.dll import to the running process, so this library is put into the
 * process with LD_PRELOAD. LoadLibrary opens a shared object (dlopen) and GetProcAddress finds an
 * export in it (dlsym). The process-memory calls reach only this process, which owns the
 * notification area of the user32 stand-in.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static int this_process;    /* its address is the handle OpenProcess gives for this process */

void *LoadLibrary(const char *file_name)
{
    return dlopen(file_name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return dlsym(module, proc_name);
}

void *OpenProcess(uint32_t desired_access, int inherit_handle, int process_id)
{
    return process_id == getpid() ? &this_process : NULL;
}

void *VirtualAllocEx(void *process, void *address, uint32_t size, uint32_t allocation_type, uint32_t protect)
{
    return process == &this_process ? calloc(1, size) : NULL;
}

int ReadProcessMemory(void *process, const void *base_address, void *buffer, int size, int *bytes_read)
{
    if (process != &this_process)
        return 0;
    memcpy(buffer, base_address, size);
    *bytes_read = size;
    return 1;
}

int VirtualFreeEx(void *process, void *address, int size, uint32_t free_type)
{
    if (process != &this_process)
        return 0;
    free(address);
    return 1;
}

int CloseHandle(void *handle)
{
    return 1;
}
