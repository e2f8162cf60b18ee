/* Stand-in for the Windows CE coredll.dll wave input calls (waveIn*), for the voice recorder.
 * The input devices are the capture devices ALSA lists in /proc/asound/pcm; a device records PCM
 * through ALSA's arecord program, whose raw samples fill the queued buffers in turn. Only
 * CALLBACK_NULL opening is supported: the caller looks at WHDR_DONE and dwBytesRecorded. */
#include <errno.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>
#include "handle.h"

#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NODRIVER 6
#define MMSYSERR_INVALFLAG 10
#define MMSYSERR_INVALPARAM 11
#define WAVERR_BADFORMAT 32
#define WAVERR_STILLPLAYING 33
#define WAVERR_UNPREPARED 34
#define WAVE_FORMAT_PCM 1
#define WHDR_DONE 0x1
#define WHDR_PREPARED 0x2
#define WHDR_INQUEUE 0x10
#define MAX_QUEUE 32

typedef struct { uint16_t formatTag, channels; uint32_t samplesPerSec, avgBytesPerSec;
                 uint16_t blockAlign, bitsPerSample, cbSize; } WAVEFORMATEX;
typedef struct wavehdr { char *data; uint32_t bufferLength, bytesRecorded; uintptr_t user;
                         uint32_t flags, loops; struct wavehdr *next; uintptr_t reserved; } WAVEHDR;

typedef struct {
    ce_handle base;
    WAVEFORMATEX format;
    pthread_mutex_t lock;
    pthread_t reader;
    pid_t child;
    int fd, running;
    WAVEHDR *queue[MAX_QUEUE];
    int count;
} wavein;

uint32_t waveInGetNumDevs(void)
{
    char line[256];
    uint32_t n = 0;
    FILE *f = fopen("/proc/asound/pcm", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (strstr(line, "capture")) n++;
    fclose(f);
    return n;
}

static wavein *open_handle(void *h)
{
    wavein *w = h;
    return w && w->base.state == CE_HANDLE_OPEN ? w : NULL;
}

/* Fills the buffers in queue order with what arecord writes, marking each WHDR_DONE when full. */
static void *read_samples(void *arg)
{
    wavein *w = arg;
    char chunk[4096];
    ssize_t r;
    while ((r = read(w->fd, chunk, sizeof chunk)) > 0) {
        pthread_mutex_lock(&w->lock);
        for (ssize_t off = 0; off < r && w->count > 0;) {
            WAVEHDR *h = w->queue[0];
            uint32_t n = h->bufferLength - h->bytesRecorded;
            if ((ssize_t)n > r - off) n = (uint32_t)(r - off);
            memcpy(h->data + h->bytesRecorded, chunk + off, n);
            h->bytesRecorded += n;
            off += n;
            if (h->bytesRecorded == h->bufferLength) {
                h->flags = (h->flags & ~WHDR_INQUEUE) | WHDR_DONE;
                memmove(w->queue, w->queue + 1, (size_t)--w->count * sizeof *w->queue);
            }
        }
        pthread_mutex_unlock(&w->lock);
    }
    return NULL;
}

static void stop(wavein *w)
{
    if (!w->running) return;
    kill(-w->child, SIGTERM);                      /* arecord's process group */
    pthread_join(w->reader, NULL);
    waitpid(w->child, NULL, 0);
    close(w->fd);
    w->running = 0;
}

static int close_wavein(ce_handle *h)
{
    stop((wavein *)h);
    return 1;
}

uint32_t waveInOpen(void **handle, uint32_t deviceId, const WAVEFORMATEX *format, uintptr_t callback,
                    uintptr_t instance, uint32_t flags)
{
    wavein *w;
    (void)callback; (void)instance;
    if (!handle || !format) return MMSYSERR_INVALPARAM;
    if (flags & 0x70000) return MMSYSERR_INVALFLAG;           /* CALLBACK_WINDOW/THREAD/FUNCTION/EVENT */
    if (deviceId != UINT32_MAX && deviceId >= waveInGetNumDevs()) return MMSYSERR_BADDEVICEID;
    if (waveInGetNumDevs() == 0) return MMSYSERR_BADDEVICEID;
    if (format->formatTag != WAVE_FORMAT_PCM || (format->bitsPerSample != 8 && format->bitsPerSample != 16))
        return WAVERR_BADFORMAT;
    if (access("/usr/bin/arecord", X_OK) != 0) return MMSYSERR_NODRIVER;
    w = calloc(1, sizeof *w);
    w->base.state = CE_HANDLE_OPEN;
    w->base.close = close_wavein;
    w->format = *format;
    pthread_mutex_init(&w->lock, NULL);
    *handle = w;
    return 0;
}

uint32_t waveInPrepareHeader(void *handle, WAVEHDR *h, uint32_t size)
{
    if (!open_handle(handle)) return MMSYSERR_INVALHANDLE;
    if (!h || size < sizeof *h) return MMSYSERR_INVALPARAM;
    h->flags |= WHDR_PREPARED;
    return 0;
}

uint32_t waveInUnprepareHeader(void *handle, WAVEHDR *h, uint32_t size)
{
    if (!open_handle(handle)) return MMSYSERR_INVALHANDLE;
    if (!h || size < sizeof *h) return MMSYSERR_INVALPARAM;
    if (h->flags & WHDR_INQUEUE) return WAVERR_STILLPLAYING;
    h->flags &= ~WHDR_PREPARED;
    return 0;
}

uint32_t waveInAddBuffer(void *handle, WAVEHDR *h, uint32_t size)
{
    wavein *w = open_handle(handle);
    uint32_t result = 0;
    if (!w) return MMSYSERR_INVALHANDLE;
    if (!h || size < sizeof *h) return MMSYSERR_INVALPARAM;
    if (!(h->flags & WHDR_PREPARED)) return WAVERR_UNPREPARED;
    pthread_mutex_lock(&w->lock);
    if (w->count == MAX_QUEUE) result = MMSYSERR_INVALPARAM;
    else {
        h->bytesRecorded = 0;
        h->flags = (h->flags & ~WHDR_DONE) | WHDR_INQUEUE;
        w->queue[w->count++] = h;
    }
    pthread_mutex_unlock(&w->lock);
    return result;
}

uint32_t waveInStart(void *handle)
{
    wavein *w = open_handle(handle);
    int fds[2];
    char rate[16], channels[8];
    if (!w) return MMSYSERR_INVALHANDLE;
    if (w->running) return 0;
    if (pipe(fds) != 0) return MMSYSERR_NODRIVER;
    snprintf(rate, sizeof rate, "%u", w->format.samplesPerSec);
    snprintf(channels, sizeof channels, "%u", w->format.channels);
    if ((w->child = fork()) == 0) {
        setpgid(0, 0);
        dup2(fds[1], 1);
        close(fds[0]);
        close(fds[1]);
        execl("/usr/bin/arecord", "arecord", "-q", "-t", "raw", "-f", w->format.bitsPerSample == 8 ? "U8" : "S16_LE",
              "-c", channels, "-r", rate, (char *)NULL);
        _exit(127);
    }
    close(fds[1]);
    if (w->child < 0) { close(fds[0]); return MMSYSERR_NODRIVER; }
    w->fd = fds[0];
    w->running = 1;
    pthread_create(&w->reader, NULL, read_samples, w);
    return 0;
}

/* Stops recording and hands back every queued buffer as done, with what it holds. */
uint32_t waveInReset(void *handle)
{
    wavein *w = open_handle(handle);
    if (!w) return MMSYSERR_INVALHANDLE;
    stop(w);
    pthread_mutex_lock(&w->lock);
    for (int i = 0; i < w->count; i++)
        w->queue[i]->flags = (w->queue[i]->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    w->count = 0;
    pthread_mutex_unlock(&w->lock);
    return 0;
}

uint32_t waveInClose(void *handle)
{
    wavein *w = open_handle(handle);
    if (!w) return MMSYSERR_INVALHANDLE;
    if (w->count > 0) return WAVERR_STILLPLAYING;
    return ce_close_handle(w) ? 0 : MMSYSERR_INVALHANDLE;
}
