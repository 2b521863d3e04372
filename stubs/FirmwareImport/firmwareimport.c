/* Stand-in for FirmwareImport.dll, the firmware import library that NanoEdit's
   FirmwareImportWrapper loads by name. A firmware package here is a tar archive (ustar) whose
   entries are paths under the product documents folder, e.g. "App/MyFirmware.nfw"; ImportFirmware
   unpacks them there. The NANO filter takes only firmware files (.nfw); an existing file is
   replaced under Always, kept under Never and Ask (no window here), and replaced under
   DefaultOlderOnly when it is older than the package entry. Returns 0 on success. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <utime.h>

enum { FILTER_ALL = 0, FILTER_NANO = 1 };
enum { OVERWRITE_ASK = 0, OVERWRITE_ALWAYS = 1, OVERWRITE_NEVER = 2, OVERWRITE_OLDER = 3 };

static char documents[4096];
static int filter = FILTER_ALL;
static int overwrite = OVERWRITE_ASK;
static int instance;

int InitDialog(const char *caption, const char *documentsDir, int importFilter, int showDialog,
               int overwriteFiles, const char *logFile)
{
    if (documentsDir && *documentsDir)
        snprintf(documents, sizeof documents, "%s", documentsDir);
    filter = importFilter;
    overwrite = overwriteFiles;
    return 0;
}

int SetApplInstance(int applInstance)
{
    instance = applInstance;
    return 0;
}

static void make_parents(char *path)
{
    for (char *p = strchr(path + 1, '/'); p; p = strchr(p + 1, '/')) {
        *p = 0;
        mkdir(path, 0777);
        *p = '/';
    }
}

static int wanted(const char *name, long mtime, const char *target)
{
    size_t length = strlen(name);
    struct stat existing;
    if (name[0] == '/' || strstr(name, ".."))
        return 0;
    if (filter == FILTER_NANO && (length < 4 || strcmp(name + length - 4, ".nfw") != 0))
        return 0;
    if (stat(target, &existing) != 0)
        return 1;
    return overwrite == OVERWRITE_ALWAYS || (overwrite == OVERWRITE_OLDER && existing.st_mtime < mtime);
}

int ImportFirmware(const char *fileName)
{
    unsigned char header[512];
    FILE *package = fopen(fileName, "rb");
    if (!package || !*documents)
        return package ? EINVAL : errno;
    while (fread(header, 1, sizeof header, package) == sizeof header && header[0]) {
        char name[256], target[4352];
        long size = strtol((char *)header + 124, NULL, 8);
        long mtime = strtol((char *)header + 136, NULL, 8);
        long blocks = (size + 511) / 512 * 512;
        char type = header[156];
        snprintf(name, sizeof name, "%.155s%s%.100s", header[345] ? (char *)header + 345 : "",
                 header[345] ? "/" : "", (char *)header);
        snprintf(target, sizeof target, "%s/%s", documents, name);
        if ((type == '0' || type == 0) && wanted(name, mtime, target)) {
            char *data = malloc(size ? size : 1);
            FILE *out;
            struct utimbuf times = { mtime, mtime };
            if (fread(data, 1, size, package) != (size_t)size) {
                free(data);
                fclose(package);
                return EIO;
            }
            make_parents(target);
            out = fopen(target, "wb");
            if (!out || fwrite(data, 1, size, out) != (size_t)size) {
                free(data);
                fclose(package);
                return errno ? errno : EIO;
            }
            fclose(out);
            free(data);
            utime(target, &times);
            fseek(package, blocks - size, SEEK_CUR);
        } else {
            fseek(package, blocks, SEEK_CUR);
        }
    }
    fclose(package);
    return 0;
}
