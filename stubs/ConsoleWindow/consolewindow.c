/* Stand-in for the Windows console-window calls of FenteVo.Cooperation.ConsoleApplication
 * (Kernel32 GetConsoleWindow, user32 SetWindowPos) and of PS Import (023 ImporterRunner: user32 ShowWindow),
 * which do not exist off Windows.
 * Mono's dllmap in FenteVo.Cooperation.dll.config and FenteVo.PersistentStorage.PersistentStorageImportShared.dll.config points the DLL names here.
 * A process here has no console window: GetConsoleWindow gives no handle, and moving no window fails. */
#include <stddef.h>

void *GetConsoleWindow(void)
{
    return NULL;
}

void *SetWindowPos(void *hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags)
{
    (void)hWndInsertAfter; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    return hWnd == NULL ? NULL : hWnd;
}

/* user32 ShowWindow (PS Import hides its console window): with no window, it was not visible. */
int ShowWindow(void *hWnd, int nCmdShow)
{
    (void)hWnd; (void)nCmdShow;
    return 0;
}
