/*
 * Stand-in for Windows' kernel32 and user32: exactly the functions that UWPHelper's Win32API
 * declares, so that the helper runs under Mono on Linux (mapped by UWPHelper.dll.config).
 * GetCommandLineW and GetCurrentThreadId answer for this process. There is no Windows desktop
 * here: no window is ever found, and the window functions change nothing.
 */
#define _GNU_SOURCE
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/syscall.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef int32_t BOOL;
typedef void *HWND;

static WCHAR commandLine[32768];

/* The real command line from /proc/self/cmdline, arguments joined by spaces, as UTF-16. */
WCHAR *GetCommandLineW(void)
{
    static char utf8[sizeof(commandLine) / 2];
    size_t length = 0;
    FILE *file = fopen("/proc/self/cmdline", "rb");
    if (file != NULL)
    {
        length = fread(utf8, 1, sizeof(utf8) - 1, file);
        fclose(file);
    }
    while (length > 0 && utf8[length - 1] == '\0')
        length--;
    for (size_t i = 0; i < length; i++)
        if (utf8[i] == '\0')
            utf8[i] = ' ';

    char *in = utf8;
    char *out = (char *)commandLine;
    size_t outLeft = sizeof(commandLine) - sizeof(WCHAR);
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    if (cd != (iconv_t)-1)
    {
        iconv(cd, &in, &length, &out, &outLeft);
        iconv_close(cd);
    }
    memset(out, 0, sizeof(WCHAR));
    return commandLine;
}

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}

HWND FindWindowW(const WCHAR *className, const WCHAR *windowName)
{
    return NULL;
}

HWND GetForegroundWindow(void)
{
    return NULL;
}

uint32_t GetWindowThreadProcessId(HWND hWnd, uint32_t *processId)
{
    if (processId != NULL)
        *processId = 0;
    return 0;
}

BOOL SetForegroundWindow(HWND hWnd)
{
    return 0;
}

BOOL IsIconic(HWND hWnd)
{
    return 0;
}

BOOL PostMessageW(HWND hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

BOOL AttachThreadInput(uint32_t idAttach, uint32_t idAttachTo, BOOL attach)
{
    return 0;
}

BOOL SetWindowPos(HWND hWnd, HWND insertAfter, int x, int y, int cx, int cy, uint32_t flags)
{
    return 0;
}
