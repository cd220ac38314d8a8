/*
 * Stand-in for kernel32.dll's GetModuleHandleA, which Mono on Linux lacks; src/App.config maps
 * kernel32.dll to the library built from this file. It answers the handle of a module already
 * loaded in the process, or 0 when there is none.
 */
#define _GNU_SOURCE
#include <dlfcn.h>

void *GetModuleHandleA(const char *name)
{
	void *handle = dlopen(name, RTLD_LAZY | RTLD_NOLOAD);
	if (handle != 0)
		dlclose(handle);
	return handle;
}
