/* Stand-in for the kernel32.dll calls of 018 LMDFU (LoadLibrary, GetProcAddress, FreeLibrary) on
   Linux: Mono's dllmap (FenteVo.NanoEdit.Programmer.dll.config) points kernel32.dll here, and the
   calls go to the dynamic loader. A bare name is looked up in this library's own folder first, as
   Windows looks in the application folder. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

void *LoadLibrary(const char *name)
{
    Dl_info self;
    char path[4096];
    if (!strchr(name, '/') && dladdr((void *)LoadLibrary, &self) && strrchr(self.dli_fname, '/')) {
        snprintf(path, sizeof path, "%.*s/%s",
                 (int)(strrchr(self.dli_fname, '/') - self.dli_fname), self.dli_fname, name);
        void *handle = dlopen(path, RTLD_NOW);
        if (handle)
            return handle;
    }
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

int FreeLibrary(void *module) { return dlclose(module) == 0; }
