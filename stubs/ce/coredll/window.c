/* Stand-in for the Windows CE coredll.dll window and keyboard calls. There is no CE window system here:
 * no window of another program exists, so each call answers as a device on which the window asked for
 * is not there (no window found, none enumerated, an invalid window handle). */
#include <errno.h>
#include <stdint.h>

#define ERROR_INVALID_WINDOW_HANDLE 1400

typedef int (*enum_windows_proc)(void *hWnd, int lParam);

void *FindWindow(const void *className, const void *windowName)
{
    (void)className; (void)windowName;
    errno = 0;
    return 0;
}

void *FindWindowW(const uint16_t *className, const uint16_t *windowName)
{
    return FindWindow(className, windowName);
}

int EnumWindows(enum_windows_proc callback, int lParam)
{
    (void)callback; (void)lParam;   /* no top-level windows to pass to the callback */
    errno = 0;
    return 1;
}

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *processId)
{
    (void)hWnd;
    if (processId) *processId = 0;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}

int SetWindowPos(void *hWnd, void *insertAfter, int x, int y, int cx, int cy, uint32_t flags)
{
    (void)hWnd; (void)insertAfter; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}

int SetForegroundWindow(void *hWnd)
{
    (void)hWnd;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}

int ShowWindow(void *hWnd, int cmdShow)
{
    (void)hWnd; (void)cmdShow;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}

/* Key presses go to the CE foreground window's input queue; there is none, so they are dropped. */
void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, uint32_t extraInfo)
{
    (void)vk; (void)scan; (void)flags; (void)extraInfo;
}

int PostKeybdMessage(void *hWnd, uint32_t vk, uint32_t keyStateFlags, uint32_t count,
                     const uint32_t *shiftStates, const uint32_t *chars)
{
    (void)hWnd; (void)vk; (void)keyStateFlags; (void)count; (void)shiftStates; (void)chars;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}
