/* Stand-in for the Windows CE coredll.dll named mutex calls (CreateMutexW, ReleaseMutex).
 * A named mutex is a lock file in $TMPDIR (or /tmp): every open handle holds a shared flock on it,
 * so a handle that cannot take the exclusive lock knows another handle holds the name: the last
 * error (errno, read by Mono with SetLastError=true) is then ERROR_ALREADY_EXISTS (183). */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/file.h>
#include <unistd.h>
#include "handle.h"

#define ERROR_ALREADY_EXISTS 183
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_OWNER 288

typedef struct { ce_handle base; int fd; int owned; } ce_mutex;

static int close_mutex(ce_handle *h)
{
    ce_mutex *m = (ce_mutex *)h;
    if (m->fd >= 0) close(m->fd);   /* drops the lock: the name is free when no handle holds it */
    m->fd = -1;
    return 1;
}

static void lock_path(const uint16_t *name, char *buf, size_t size)
{
    const char *dir = getenv("TMPDIR");
    size_t n = (size_t)snprintf(buf, size, "%s/ce-mutex-", dir && *dir ? dir : "/tmp");
    for (; name && *name && n + 6 < size; name++)   /* UTF-16 name: ASCII kept, the rest as hex */
        n += *name < 128 && *name != '/' ? (size_t)snprintf(buf + n, size - n, "%c", (char)*name)
                                         : (size_t)snprintf(buf + n, size - n, "%04x", *name);
    snprintf(buf + n, size - n, ".lock");
}

void *CreateMutexW(void *attributes, int initialOwner, const uint16_t *name)
{
    ce_mutex *m = calloc(1, sizeof *m);
    (void)attributes;
    if (!m) { errno = ENOMEM; return NULL; }
    m->base.state = CE_HANDLE_OPEN;
    m->base.close = close_mutex;
    m->fd = -1;
    if (name && *name) {
        char path[4096];
        lock_path(name, path, sizeof path);
        m->fd = open(path, O_RDONLY | O_CREAT | O_CLOEXEC, 0666);
        if (m->fd < 0) { int e = errno; free(m); errno = e; return NULL; }
        if (flock(m->fd, LOCK_EX | LOCK_NB) != 0) {     /* another handle holds the name */
            flock(m->fd, LOCK_SH);
            errno = ERROR_ALREADY_EXISTS;               /* initialOwner is ignored then */
            return m;
        }
        flock(m->fd, LOCK_SH);
    }
    m->owned = initialOwner != 0;
    errno = 0;
    return m;
}

int ReleaseMutex(void *handle)
{
    ce_mutex *m = handle;
    if (!m || m->base.state != CE_HANDLE_OPEN) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!m->owned) { errno = ERROR_NOT_OWNER; return 0; }
    m->owned = 0;
    errno = 0;
    return 1;
}
