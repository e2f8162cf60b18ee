/* Handles of the coredll stand-in that are not serial ports or events (comm.c keeps those): a mutex
 * or process handle points to a struct whose first member is a ce_handle. CloseHandle passes a handle
 * it does not know to ce_close_handle, which calls the handle's close function once. A closed handle
 * keeps its memory (as comm.c's do), so a call on it fails instead of touching freed memory. */
#ifndef CE_HANDLE_H
#define CE_HANDLE_H

#include <stdint.h>

#define CE_HANDLE_OPEN 0xCE0B1EC7u   /* odd, so never the first bytes of an aligned pointer */

typedef struct ce_handle { uint32_t state; int (*close)(struct ce_handle *self); } ce_handle;

int ce_close_handle(void *handle);

#endif
