/* Stand-in for the SetupAPI (setupapi.dll) and registry (advapi32.dll) calls of 020 Win32USB on
   Linux: Mono's dllmap (FenteVo.NanoEdit.UsbDevices.dll.config) points both DLLs here. The
   connected USB devices are the lines of the file that the environment variable NANOUSB_DEVICES
   names, one device interface per line:
       {INTERFACE-CLASS-GUID} VID PID SERIAL PORT      (VID, PID in C notation; PORT e.g. COM5, or -)
   Each device gets the path \\?\usb#vid_XXXX&pid_XXXX#SERIAL#{GUID}, the instance ID
   USB\VID_XXXX&PID_XXXX\SERIAL and, unless PORT is -, the registry value PortName. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } tGuid;
typedef struct { uint32_t cbSize; tGuid InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } tInterfaceData;
typedef struct { uint32_t cbSize; tGuid ClassGuid; uint32_t DevInst; uintptr_t Reserved; } tInfoData;
typedef struct { unsigned vid, pid; char serial[128], port[32], path[512]; } tDevice;
typedef struct { tGuid guid; int count; tDevice devices[64]; } tInfoSet;

enum { ERROR_SUCCESS = 0, ERROR_FILE_NOT_FOUND = 2, ERROR_MORE_DATA = 234, REG_SZ = 1 };

tInfoSet *SetupDiGetClassDevs(const tGuid *guid, const char *enumerator, void *parent, uint32_t flags)
{
    const char *fileName = getenv("NANOUSB_DEVICES");
    FILE *file = fileName ? fopen(fileName, "r") : NULL;
    tInfoSet *set = calloc(1, sizeof *set);
    char wanted[40], line[1024], classGuid[64];
    snprintf(wanted, sizeof wanted, "{%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x}", guid->Data1,
             guid->Data2, guid->Data3, guid->Data4[0], guid->Data4[1], guid->Data4[2], guid->Data4[3],
             guid->Data4[4], guid->Data4[5], guid->Data4[6], guid->Data4[7]);
    set->guid = *guid;
    while (file && set->count < 64 && fgets(line, sizeof line, file)) {
        tDevice *device = &set->devices[set->count];
        if (sscanf(line, "%63s %i %i %127s %31s", classGuid, &device->vid, &device->pid, device->serial,
                   device->port) == 5 && strcasecmp(classGuid, wanted) == 0) {
            snprintf(device->path, sizeof device->path, "\\\\?\\usb#vid_%04x&pid_%04x#%s#%s", device->vid,
                     device->pid, device->serial, wanted);
            set->count++;
        }
    }
    if (file)
        fclose(file);
    return set;
}

int SetupDiEnumDeviceInterfaces(tInfoSet *set, void *infoData, const tGuid *guid, uint32_t index, tInterfaceData *data)
{
    if (data->cbSize != sizeof *data || index >= (uint32_t)set->count)
        return 0;
    data->InterfaceClassGuid = set->guid;
    data->Flags = 1;
    data->Reserved = index;
    return 1;
}

int SetupDiEnumDeviceInfo(tInfoSet *set, uint32_t index, tInfoData *data)
{
    if (data->cbSize != sizeof *data || index >= (uint32_t)set->count)
        return 0;
    data->ClassGuid = set->guid;
    data->DevInst = index;
    data->Reserved = index;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(tInfoSet *set, const tInterfaceData *data, uint32_t *detail, uint32_t size,
                                    uint32_t *required, void *infoData)
{
    const char *path = set->devices[data->Reserved].path;
    uint32_t needed = 4 + strlen(path) + 1;
    if (required)
        *required = needed;
    if (!detail || size < needed || *detail != (sizeof(void *) == 8 ? 8 : 5))
        return 0;
    strcpy((char *)(detail + 1), path);
    return 1;
}

int SetupDiGetDeviceInstanceId(tInfoSet *set, const tInfoData *data, char *id, uint32_t size, uint32_t *required)
{
    const tDevice *device = &set->devices[data->Reserved];
    char text[256];
    snprintf(text, sizeof text, "USB\\VID_%04X&PID_%04X\\%s", device->vid, device->pid, device->serial);
    if (required)
        *required = strlen(text) + 1;
    if (size < strlen(text) + 1)
        return 0;
    strcpy(id, text);
    return 1;
}

/* The registry key of a device is the device itself. */
const tDevice *SetupDiOpenDevRegKey(tInfoSet *set, const tInfoData *data, uint32_t scope, uint32_t profile,
                                    uint32_t keyType, uint32_t access)
{
    return &set->devices[data->Reserved];
}

uint32_t RegQueryValueEx(const tDevice *key, const char *name, int reserved, uint32_t *type, char *value, uint32_t *size)
{
    if (strcmp(name, "PortName") != 0 || strcmp(key->port, "-") == 0)
        return ERROR_FILE_NOT_FOUND;
    *type = REG_SZ;
    if (value && *size < strlen(key->port) + 1)
        return ERROR_MORE_DATA;
    *size = strlen(key->port) + 1;
    if (value)
        strcpy(value, key->port);
    return ERROR_SUCCESS;
}

uint32_t RegCloseKey(const tDevice *key) { return ERROR_SUCCESS; }

int SetupDiDestroyDeviceInfoList(tInfoSet *set)
{
    free(set);
    return 1;
}
