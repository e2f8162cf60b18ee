/* Stand-in for the Windows CE coredll.dll serial port and event calls that the GPS code uses
 * (CreateFileW, ReadFile, CloseHandle, GetCommState, SetCommState, SetCommTimeouts, CreateEventW,
 * EventModify, WaitForSingleObject). A port name "COMn:" opens the device path held in the
 * environment variable COMn (e.g. COM4=/dev/pts/5, the GPS receiver stand-in of stubs/gps), put in
 * raw mode as a CE serial port is. The last error (errno, read by Mono with SetLastError=true) is
 * a Win32 error code. */
#include <errno.h>
#include "handle.h"
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BUSY 170
#define WAIT_TIMEOUT 258
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define GENERIC_WRITE 0x40000000u
#define EVENT_SET 3

typedef struct { uint32_t length, baudRate, flags; uint16_t reserved, xonLim, xoffLim;
                 uint8_t byteSize, parity, stopBits; char xon, xoff, error, eof, evt; uint16_t reserved1; } DCB;
typedef struct { uint32_t readInterval, readMultiplier, readConstant, writeMultiplier, writeConstant; } COMMTIMEOUTS;

/* Handles are never freed, so a call on a closed handle fails instead of touching freed memory. */
typedef struct object { struct object *next; int isEvent, closed, fd, manualReset, signaled;
                        COMMTIMEOUTS timeouts; pthread_cond_t cond; } object;

static object *objects;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static object *add(object *o)
{
    pthread_cond_init(&o->cond, NULL);
    pthread_mutex_lock(&lock);
    o->next = objects;
    objects = o;
    pthread_mutex_unlock(&lock);
    return o;
}

/* The open object of this kind behind handle, with the lock held; NULL (lock released) otherwise. */
static object *find(void *handle, int isEvent)
{
    pthread_mutex_lock(&lock);
    for (object *o = objects; o; o = o->next)
        if (o == handle && !o->closed && o->isEvent == isEvent) return o;
    pthread_mutex_unlock(&lock);
    errno = ERROR_INVALID_HANDLE;
    return NULL;
}

static int fail(int error)
{
    pthread_mutex_unlock(&lock);
    errno = error;
    return 0;
}

static int win32_error(int e)
{
    return e == ENOENT || e == ENXIO ? ERROR_FILE_NOT_FOUND : e == EACCES || e == EPERM ? ERROR_ACCESS_DENIED
         : e == EBUSY ? ERROR_BUSY : ERROR_GEN_FAILURE;
}

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t creation,
                  uint32_t flags, void *templateFile)
{
    (void)share; (void)security; (void)creation; (void)flags; (void)templateFile;
    char var[64];
    size_t n = 0;
    for (; name && *name && *name != ':' && n + 1 < sizeof var; name++) var[n++] = (char)*name;
    var[n] = 0;
    const char *path = n ? getenv(var) : NULL;
    if (!path || !*path) { errno = ERROR_FILE_NOT_FOUND; return (void *)-1; }
    int fd = open(path, (access & GENERIC_WRITE ? O_RDWR : O_RDONLY) | O_NOCTTY | O_NONBLOCK);
    if (fd < 0) { errno = win32_error(errno); return (void *)-1; }
    struct termios t;
    if (tcgetattr(fd, &t) == 0) { cfmakeraw(&t); tcsetattr(fd, TCSANOW, &t); }
    object *o = calloc(1, sizeof *o);
    o->fd = fd;
    return add(o);
}

/* Waits for the first byte as long as SetCommTimeouts allows (not at all before it is called),
 * then returns what is there. A timeout is a success with no bytes, as on CE. */
int ReadFile(void *handle, uint8_t *buffer, uint32_t size, uint32_t *bytesRead, void *overlapped)
{
    (void)overlapped;
    object *o = find(handle, 0);
    if (!o) return 0;
    struct pollfd p = { o->fd, POLLIN, 0 };
    int wait = (int)(o->timeouts.readConstant + o->timeouts.readMultiplier * size);
    pthread_mutex_unlock(&lock);
    *bytesRead = 0;
    if (poll(&p, 1, wait) < 0) { errno = ERROR_GEN_FAILURE; return 0; }
    if (!p.revents) return 1;
    ssize_t r = read(p.fd, buffer, size);
    if (r < 0 && errno == EAGAIN) return 1;
    if (r <= 0) { errno = r < 0 ? win32_error(errno) : ERROR_GEN_FAILURE; return 0; }
    *bytesRead = (uint32_t)r;
    return 1;
}

int CloseHandle(void *handle)
{
    object *o = find(handle, 0);
    if (!o && !(o = find(handle, 1))) return ce_close_handle(handle);
    o->closed = 1;
    if (!o->isEvent) close(o->fd);
    pthread_cond_broadcast(&o->cond);
    pthread_mutex_unlock(&lock);
    return 1;
}

static const struct { uint32_t rate; speed_t speed; } speeds[] = {
    { 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
    { 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 },
    { 230400, B230400 }, { 460800, B460800 }, { 921600, B921600 } };
#define SPEED_COUNT (sizeof speeds / sizeof speeds[0])

int GetCommState(void *handle, DCB *dcb)
{
    object *o = find(handle, 0);
    struct termios t;
    if (!o) return 0;
    if (tcgetattr(o->fd, &t) != 0) return fail(ERROR_INVALID_PARAMETER);
    dcb->baudRate = 0;
    for (size_t i = 0; i < SPEED_COUNT; i++)
        if (speeds[i].speed == cfgetispeed(&t)) dcb->baudRate = speeds[i].rate;
    int size = t.c_cflag & CSIZE;
    dcb->byteSize = size == CS5 ? 5 : size == CS6 ? 6 : size == CS7 ? 7 : 8;
    dcb->parity = !(t.c_cflag & PARENB) ? 0 : t.c_cflag & PARODD ? 1 : 2;
    dcb->stopBits = t.c_cflag & CSTOPB ? 2 : 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

int SetCommState(void *handle, DCB *dcb)
{
    object *o = find(handle, 0);
    struct termios t;
    size_t i = 0;
    if (!o) return 0;
    while (i < SPEED_COUNT && speeds[i].rate != dcb->baudRate) i++;
    if (i == SPEED_COUNT || dcb->byteSize < 5 || dcb->byteSize > 8 || tcgetattr(o->fd, &t) != 0)
        return fail(ERROR_INVALID_PARAMETER);
    cfsetspeed(&t, speeds[i].speed);
    t.c_cflag = (t.c_cflag & ~(tcflag_t)(CSIZE | PARENB | PARODD | CSTOPB))
              | (dcb->byteSize == 5 ? CS5 : dcb->byteSize == 6 ? CS6 : dcb->byteSize == 7 ? CS7 : CS8)
              | (dcb->parity == 1 ? PARENB | PARODD : dcb->parity == 2 ? PARENB : 0) | (dcb->stopBits == 2 ? CSTOPB : 0);
    if (tcsetattr(o->fd, TCSANOW, &t) != 0) return fail(ERROR_INVALID_PARAMETER);
    pthread_mutex_unlock(&lock);
    return 1;
}

int SetCommTimeouts(void *handle, COMMTIMEOUTS *timeouts)
{
    object *o = find(handle, 0);
    if (!o) return 0;
    o->timeouts = *timeouts;
    pthread_mutex_unlock(&lock);
    return 1;
}

void *CreateEventW(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
    (void)attributes; (void)name;
    object *o = calloc(1, sizeof *o);
    o->isEvent = 1;
    o->fd = -1;
    o->manualReset = manualReset;
    o->signaled = initialState;
    return add(o);
}

int EventModify(void *handle, uint32_t function)
{
    object *o = find(handle, 1);
    if (!o) return 0;
    if (function != EVENT_SET) return fail(ERROR_INVALID_PARAMETER);
    o->signaled = 1;
    pthread_cond_broadcast(&o->cond);
    pthread_mutex_unlock(&lock);
    return 1;
}

uint32_t WaitForSingleObject(void *handle, uint32_t milliseconds)
{
    object *o = find(handle, 1);
    struct timespec end;
    if (!o) return WAIT_FAILED;
    clock_gettime(CLOCK_REALTIME, &end);
    end.tv_sec += milliseconds / 1000;
    end.tv_nsec += (long)(milliseconds % 1000) * 1000000;
    if (end.tv_nsec >= 1000000000) { end.tv_sec++; end.tv_nsec -= 1000000000; }
    while (!o->signaled && !o->closed)
        if (milliseconds == INFINITE ? pthread_cond_wait(&o->cond, &lock) != 0
                                     : pthread_cond_timedwait(&o->cond, &lock, &end) == ETIMEDOUT) {
            pthread_mutex_unlock(&lock);
            return WAIT_TIMEOUT;
        }
    if (o->closed) { fail(ERROR_INVALID_HANDLE); return WAIT_FAILED; }
    if (!o->manualReset) o->signaled = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}
