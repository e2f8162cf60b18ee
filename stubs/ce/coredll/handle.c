/* Closing of the coredll stand-in's mutex and process handles (see handle.h), and CloseHandle for
 * when no other source of the library defines it. */
#include <errno.h>
#include <stdint.h>
#include "handle.h"

#define ERROR_INVALID_HANDLE 6

int ce_close_handle(void *handle)
{
    ce_handle *h = handle;
    if (!h || handle == (void *)(intptr_t)-1 || h->state != CE_HANDLE_OPEN) { errno = ERROR_INVALID_HANDLE; return 0; }
    h->state = 0;
    errno = 0;
    return h->close(h);
}

__attribute__((weak)) int CloseHandle(void *handle)
{
    return ce_close_handle(handle);
}
