/* Stand-in for the Windows CE aygshell.dll call SHFullScreen. The CE shell (task bar, SIP button,
 * Start icon) does not exist here, so the window handle given is not a shell window: it fails. */
#include <errno.h>
#include <stdint.h>

#define ERROR_INVALID_WINDOW_HANDLE 1400

int SHFullScreen(void *hWnd, uint32_t state)
{
    (void)hWnd; (void)state;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}
