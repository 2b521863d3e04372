/* Stand-in for lmdfu.dll (USB DFU firmware download, used by 018 LMDFU) on Linux, built as
   "lmdfu.dll" beside the tests. The connected DFU devices are the lines of the file that the
   environment variable LMDFU_DEVICES names, one device slot per line:
       VID PID SERIAL DFUMODE APPSTART FLASHTOP FLASHFILE      (numbers in C notation, e.g. 0x1cc9)
   LMDFUDownloadBin writes the image into FLASHFILE at its flash address, 1 KiB per transfer, and
   posts the progress messages to the notify window as Mono's Windows Forms takes posted messages
   on X11 (a ClientMessage of type _SWF_PostMessageAtom). Like a device on the bus, each transfer
   takes a few milliseconds and the device's end of the download half a second, so the window has
   handled the messages by the time the call returns. */
#include <X11/Xlib.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { DFU_OK = 0, DFU_ERR_HANDLE = -1, DFU_ERR_MEMORY = -2, DFU_ERR_NOT_FOUND = -3,
       DFU_ERR_UNSUPPORTED = -5, DFU_ERR_INVALID_ADDR = -7, DFU_ERR_DNLOAD_FAIL = -12 };
enum { WM_DFU_DOWNLOADED = 1024 + 512, WM_DFU_COMPLETE = 1024 + 516, WM_DFU_ERROR = 1024 + 517,
       WM_DFU_PROGRESS = 1024 + 518 };
enum { TRANSFER_SIZE = 1024, SERIAL_STRING = 3 };

typedef struct {
    uint16_t usVID, usPID, usDevice, usDetachTimeOut, usTransferSize;
    uint8_t ucDFUAttributes, ucManufacturerString, ucProductString, ucSerialString,
            ucDFUInterfaceString, bSupportsStellarisExtensions, bDFUMode;
    uint32_t ulPartNumber;
    uint8_t cRevisionMajor, cRevisionMinor;
    char pcPartNumber[10];
} tDeviceInfo;

typedef struct {
    uint16_t usFlashBlockSize, usNumFlashBlocks;
    uint32_t ulFlashTop, ulAppStartAddress;
} tParams;

typedef struct {
    unsigned vid, pid, dfu;
    unsigned long appStart, flashTop;
    char serial[128], flashFile[4096];
} tDevice;

int LMDFUInit(void) { return DFU_OK; }

int LMDFUDeviceOpen(int index, tDeviceInfo *info, tDevice **handle)
{
    const char *fileName = getenv("LMDFU_DEVICES");
    FILE *file = fileName ? fopen(fileName, "r") : NULL;
    tDevice device;
    char line[4400];
    int found = 0;
    *handle = NULL;
    if (!file)
        return DFU_ERR_NOT_FOUND;
    for (int i = 0; !found && fgets(line, sizeof line, file); i++)
        found = i == index && sscanf(line, "%i %i %127s %i %li %li %4095s", &device.vid, &device.pid,
                                     device.serial, &device.dfu, &device.appStart, &device.flashTop,
                                     device.flashFile) == 7;
    fclose(file);
    if (!found)
        return DFU_ERR_NOT_FOUND;
    if (!(*handle = malloc(sizeof device)))
        return DFU_ERR_MEMORY;
    **handle = device;
    memset(info, 0, sizeof *info);
    info->usVID = device.vid;
    info->usPID = device.pid;
    info->usTransferSize = TRANSFER_SIZE;
    info->ucSerialString = SERIAL_STRING;
    info->bSupportsStellarisExtensions = 1;
    info->bDFUMode = device.dfu != 0;
    return DFU_OK;
}

int LMDFUDeviceClose(tDevice *device, int reset)
{
    if (!device)
        return DFU_ERR_HANDLE;
    free(device);
    return DFU_OK;
}

int LMDFUDeviceASCIIStringGet(tDevice *device, unsigned char index, char *text, uint16_t *length)
{
    if (!device)
        return DFU_ERR_HANDLE;
    if (index != SERIAL_STRING || *length == 0)
        return DFU_ERR_UNSUPPORTED;
    snprintf(text, *length, "%s", device->serial);
    *length = strlen(text);
    return DFU_OK;
}

int LMDFUModeSwitch(tDevice *device)
{
    if (!device)
        return DFU_ERR_HANDLE;
    device->dfu = 1;
    return DFU_OK;
}

int LMDFUParamsGet(tDevice *device, tParams *params)
{
    if (!device)
        return DFU_ERR_HANDLE;
    params->usFlashBlockSize = TRANSFER_SIZE;
    params->usNumFlashBlocks = device->flashTop / TRANSFER_SIZE;
    params->ulFlashTop = device->flashTop;
    params->ulAppStartAddress = device->appStart;
    return DFU_OK;
}

static void Post(Display *display, int window, long message, long wParam)
{
    XEvent event;
    if (!display || !window)
        return;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = window;
    event.xclient.data.l[1] = message;
    event.xclient.data.l[2] = wParam;
    XSendEvent(display, window, False, 0, &event);
    XFlush(display);
}

/* Verification is not done: 018 never asks for it. */
int LMDFUDownloadBin(tDevice *device, const unsigned char *image, uint32_t length, uint32_t address,
                     int verify, int notifyWindow)
{
    if (!device)
        return DFU_ERR_HANDLE;
    if (address < device->appStart || (unsigned long)address + length > device->flashTop)
        return DFU_ERR_INVALID_ADDR;
    FILE *flash = fopen(device->flashFile, "r+b");
    if (!flash && !(flash = fopen(device->flashFile, "w+b")))
        return DFU_ERR_DNLOAD_FAIL;
    Display *display = notifyWindow ? XOpenDisplay(NULL) : NULL;
    uint32_t transfers = (length + TRANSFER_SIZE - 1) / TRANSFER_SIZE;
    int result = DFU_OK;
    Post(display, notifyWindow, WM_DFU_DOWNLOADED, transfers);
    for (uint32_t i = 0; result == DFU_OK && i < transfers; i++) {
        uint32_t size = length - i * TRANSFER_SIZE < TRANSFER_SIZE ? length - i * TRANSFER_SIZE : TRANSFER_SIZE;
        if (fseek(flash, address + i * TRANSFER_SIZE, SEEK_SET) || fwrite(image + i * TRANSFER_SIZE, 1, size, flash) != size)
            result = DFU_ERR_DNLOAD_FAIL;
        Post(display, notifyWindow, WM_DFU_PROGRESS, i);
        usleep(2000);
    }
    if (fclose(flash) && result == DFU_OK)
        result = DFU_ERR_DNLOAD_FAIL;
    Post(display, notifyWindow, result == DFU_OK ? WM_DFU_COMPLETE : WM_DFU_ERROR, 0);
    usleep(500000);
    if (display)
        XCloseDisplay(display);
    return result;
}
