/*
 * STAND-IN for the Windows device layer that FenteVo.WinSystem (027) calls, for running off
 * Windows: SetupAPI (setupapi.dll), the configuration manager (cfgmgr32.dll), the COM port
 * database (msports.dll), the registry value read and the service control handler
 * (advapi32.dll) and IsWindow (user32.dll). Mono's <dllmap> in FenteVo.WinSystem.dll.config
 * (beside this file) puts this library in place of those DLL names.
 *
 * It serves a device table and a COM port database from two text files, read at each call and
 * written back on each change:
 *   WINSYS_DEVICES  one device per line, fields separated by tabs:
 *                   class GUID ({...}), instance ID, description, port name [, "removed"]
 *   WINSYS_COMDB    the claimed COM port numbers, one per line
 * Removing a device marks it "removed". A rescan installs each removed device again on the
 * lowest free port number, claimed in the database, as Windows does for hardware that is still
 * plugged in. IsWindow asks the X server whether the window exists.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { DWORD cbSize; GUID ClassGuid; DWORD DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;

#define MAX_DEVICES 256
#define COMDB_PORTS 256
#define INVALID_HANDLE ((void *)(intptr_t)-1)

enum {
    ERROR_FILE_NOT_FOUND = 2, ERROR_SHARING_VIOLATION = 32, ERROR_INVALID_PARAMETER = 87,
    ERROR_INSUFFICIENT_BUFFER = 122, ERROR_MORE_DATA = 234, ERROR_NO_MORE_ITEMS = 259,
    REG_SZ = 1, SPDRP_DEVICEDESC = 0, DIF_REMOVE = 5, CDB_REPORT_BYTES = 1,
    CR_SUCCESS = 0, CR_INVALID_DEVNODE = 5, CR_NO_SUCH_DEVNODE = 13, ROOT_DEVNODE = 1
};
#define ERROR_NO_SUCH_DEVINST 0xE000020B

typedef struct { char guid[40], id[200], desc[256], port[16]; int removed; } device;
typedef struct { GUID guid; int count; device dev[MAX_DEVICES]; } device_table;

static void read_devices(device_table *t)
{
    const char *path = getenv("WINSYS_DEVICES");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024];
    t->count = 0;
    while (f && t->count < MAX_DEVICES && fgets(line, sizeof line, f)) {
        char *field[5] = { 0 }, *p = line;
        int n = 0;
        line[strcspn(line, "\r\n")] = 0;
        while (p && n < 5) {
            field[n++] = p;
            if ((p = strchr(p, '\t')))
                *p++ = 0;
        }
        if (n < 4)
            continue;
        device *d = &t->dev[t->count++];
        snprintf(d->guid, sizeof d->guid, "%s", field[0]);
        snprintf(d->id, sizeof d->id, "%s", field[1]);
        snprintf(d->desc, sizeof d->desc, "%s", field[2]);
        snprintf(d->port, sizeof d->port, "%s", field[3]);
        d->removed = n == 5 && strcmp(field[4], "removed") == 0;
    }
    if (f)
        fclose(f);
}

static void write_devices(const device_table *t)
{
    FILE *f = fopen(getenv("WINSYS_DEVICES"), "w");
    for (int i = 0; f && i < t->count; i++) {
        const device *d = &t->dev[i];
        fprintf(f, "%s\t%s\t%s\t%s%s\n", d->guid, d->id, d->desc, d->port, d->removed ? "\tremoved" : "");
    }
    if (f)
        fclose(f);
}

/* used[n] is 1 when COM port n is claimed. */
static void read_comdb(unsigned char used[COMDB_PORTS + 1])
{
    const char *path = getenv("WINSYS_COMDB");
    FILE *f = path ? fopen(path, "r") : NULL;
    int port;
    memset(used, 0, COMDB_PORTS + 1);
    while (f && fscanf(f, "%d", &port) == 1)
        if (port >= 1 && port <= COMDB_PORTS)
            used[port] = 1;
    if (f)
        fclose(f);
}

static void write_comdb(const unsigned char used[COMDB_PORTS + 1])
{
    FILE *f = fopen(getenv("WINSYS_COMDB"), "w");
    for (int port = 1; f && port <= COMDB_PORTS; port++)
        if (used[port])
            fprintf(f, "%d\n", port);
    if (f)
        fclose(f);
}

static int copy_string(const char *value, char *buffer, DWORD size, DWORD *required)
{
    DWORD length = (DWORD)strlen(value) + 1;
    if (required)
        *required = length;
    if (!buffer || size < length) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memcpy(buffer, value, length);
    return 1;
}

static device *set_device(device_table *set, const SP_DEVINFO_DATA *data)
{
    if (set == NULL || set == INVALID_HANDLE || data->DevInst >= (DWORD)set->count) {
        errno = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    return &set->dev[data->DevInst];
}

/* setupapi.dll */

void *SetupDiGetClassDevsA(const GUID *guid, const char *enumerator, void *parent, DWORD flags)
{
    device_table *all = malloc(sizeof *all), *set = calloc(1, sizeof *set);
    char text[40];
    snprintf(text, sizeof text, "{%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X}", guid->d1, guid->d2, guid->d3,
             guid->d4[0], guid->d4[1], guid->d4[2], guid->d4[3], guid->d4[4], guid->d4[5], guid->d4[6], guid->d4[7]);
    read_devices(all);
    set->guid = *guid;
    for (int i = 0; i < all->count; i++)
        if (!all->dev[i].removed && strcasecmp(all->dev[i].guid, text) == 0)
            set->dev[set->count++] = all->dev[i];
    free(all);
    return set;
}

BOOL SetupDiEnumDeviceInfo(device_table *set, DWORD index, SP_DEVINFO_DATA *data)
{
    if (index >= (DWORD)set->count) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    data->ClassGuid = set->guid;
    data->DevInst = index;
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(device_table *set)
{
    free(set);
    return 1;
}

BOOL SetupDiGetDeviceInstanceIdA(device_table *set, SP_DEVINFO_DATA *data, char *buffer, DWORD size, DWORD *required)
{
    device *d = set_device(set, data);
    return d && copy_string(d->id, buffer, size, required);
}

BOOL SetupDiGetDeviceRegistryPropertyA(device_table *set, SP_DEVINFO_DATA *data, DWORD property, DWORD *type,
                                       char *buffer, DWORD size, DWORD *required)
{
    device *d = set_device(set, data);
    if (!d || property != SPDRP_DEVICEDESC) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    if (type)
        *type = REG_SZ;
    return copy_string(d->desc, buffer, size, required);
}

/* The device's hardware key: it holds the PortName value, when the device has a port. */
void *SetupDiOpenDevRegKey(device_table *set, SP_DEVINFO_DATA *data, DWORD scope, DWORD profile, DWORD keyType, DWORD access)
{
    device *d = set_device(set, data);
    return d ? strdup(d->port) : INVALID_HANDLE;
}

BOOL SetupDiCallClassInstaller(DWORD function, device_table *set, SP_DEVINFO_DATA *data)
{
    device *d = set_device(set, data);
    if (!d || function != DIF_REMOVE) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    device_table *all = malloc(sizeof *all);
    int found = 0;
    read_devices(all);
    for (int i = 0; i < all->count; i++)
        if (!all->dev[i].removed && strcmp(all->dev[i].id, d->id) == 0)
            all->dev[i].removed = found = 1;
    if (found)
        write_devices(all);
    else
        errno = ERROR_NO_SUCH_DEVINST;
    free(all);
    return found;
}

/* cfgmgr32.dll: only the root device node is addressable. */

int CM_Locate_DevNodeA(DWORD *devInst, const char *deviceID, DWORD flags)
{
    if (deviceID && *deviceID)
        return CR_NO_SUCH_DEVNODE;
    *devInst = ROOT_DEVNODE;
    return CR_SUCCESS;
}

int CM_Reenumerate_DevNode(DWORD devInst, DWORD flags)
{
    if (devInst != ROOT_DEVNODE)
        return CR_INVALID_DEVNODE;
    device_table *all = malloc(sizeof *all);
    unsigned char used[COMDB_PORTS + 1];
    read_devices(all);
    read_comdb(used);
    for (int i = 0; i < all->count; i++) {
        int port = 1;
        while (port <= COMDB_PORTS && used[port])
            port++;
        if (!all->dev[i].removed || port > COMDB_PORTS)
            continue;
        used[port] = 1;
        snprintf(all->dev[i].port, sizeof all->dev[i].port, "COM%d", port);
        all->dev[i].removed = 0;
    }
    write_devices(all);
    write_comdb(used);
    free(all);
    return CR_SUCCESS;
}

/* advapi32.dll */

int RegQueryValueExA(char *key, const char *name, DWORD *reserved, DWORD *type, char *data, DWORD *size)
{
    DWORD length = (DWORD)strlen(key) + 1;
    if (strcmp(name, "PortName") != 0 || length == 1)
        return ERROR_FILE_NOT_FOUND;
    if (type)
        *type = REG_SZ;
    if (data && *size < length) {
        *size = length;
        return ERROR_MORE_DATA;
    }
    if (data)
        memcpy(data, key, length);
    *size = length;
    return 0;
}

int RegCloseKey(char *key)
{
    if (key != INVALID_HANDLE)
        free(key);
    return 0;
}

/* No service control manager runs here: mono-service stops the service itself, so the handler
 * is never called. The returned status handle only marks success. */
void *RegisterServiceCtrlHandlerExA(const char *serviceName, void *handler, void *context)
{
    static int status_handle;
    return &status_handle;
}

/* msports.dll: the database is the WINSYS_COMDB file. */

int ComDBOpen(void **comdb)
{
    static int comdb_handle;
    *comdb = getenv("WINSYS_COMDB") ? &comdb_handle : INVALID_HANDLE;
    return *comdb == INVALID_HANDLE ? ERROR_FILE_NOT_FOUND : 0;
}

int ComDBClose(void *comdb)
{
    return 0;
}

int ComDBGetCurrentPortUsage(void *comdb, unsigned char *buffer, DWORD size, DWORD reportType, DWORD *maxPortsReported)
{
    unsigned char used[COMDB_PORTS + 1];
    DWORD count = size < COMDB_PORTS ? size : COMDB_PORTS;
    if (!buffer) {
        *maxPortsReported = COMDB_PORTS;
        return 0;
    }
    if (reportType != CDB_REPORT_BYTES)
        return ERROR_INVALID_PARAMETER;
    read_comdb(used);
    memcpy(buffer, used + 1, count);
    if (maxPortsReported)
        *maxPortsReported = count;
    return 0;
}

int ComDBClaimPort(void *comdb, DWORD port, BOOL force, BOOL *forced)
{
    unsigned char used[COMDB_PORTS + 1];
    if (port < 1 || port > COMDB_PORTS)
        return ERROR_INVALID_PARAMETER;
    read_comdb(used);
    if (forced)
        *forced = used[port];
    if (used[port] && !force)
        return ERROR_SHARING_VIOLATION;
    used[port] = 1;
    write_comdb(used);
    return 0;
}

/* user32.dll: a window handle here is an X window ID. */

static int x_error;

static int on_x_error(void *display, void *event)
{
    x_error = 1;
    return 0;
}

BOOL IsWindow(void *hwnd)
{
    typedef int (*handler)(void *, void *);
    void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
    void *(*open_display)(const char *) = x11 ? dlsym(x11, "XOpenDisplay") : NULL;
    void *display = open_display ? open_display(NULL) : NULL;
    if (!display)
        return 0;
    handler (*set_handler)(handler) = dlsym(x11, "XSetErrorHandler");
    int (*get_attributes)(void *, unsigned long, void *) = dlsym(x11, "XGetWindowAttributes");
    int (*close_display)(void *) = dlsym(x11, "XCloseDisplay");
    char attributes[512];
    x_error = 0;
    handler previous = set_handler(on_x_error);
    BOOL exists = get_attributes(display, (unsigned long)(uintptr_t)hwnd, attributes) && !x_error;
    set_handler(previous);
    close_display(display);
    return exists;
}
