/* Stand-in for the Windows CE toolhelp.dll process snapshot (CreateToolhelp32Snapshot,
 * Process32First, Process32Next, CloseToolhelp32Snapshot), read from /proc.
 * A process is named by the file name of its program (argv[0]); a mono process is named by the
 * file name of the program mono runs (its first argument that is not an option, e.g. DraroDor.exe).
 * PROCESSENTRY has the layout the P/Invoke caller marshals: szExeFile is 260 chars of 8 bits. */
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define TH32CS_SNAPPROCESS 0x2
#define MAX_PATH 260
#define ERROR_INVALID_HANDLE 6
#define ERROR_BAD_LENGTH 24
#define ERROR_NO_MORE_FILES 18
#define ERROR_INVALID_PARAMETER 87

typedef struct {
    uint32_t dwSize, cntUsage, th32ProcessID, th32DefaultHeapID, th32ModuleID, cntThreads,
             th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[MAX_PATH];
    uint32_t th32MemoryBase, th32AccessKey;
} PROCESSENTRY;

typedef struct { size_t count, next; PROCESSENTRY *entries; } snapshot;

static const char *base_name(const char *path)
{
    const char *s = strrchr(path, '/');
    return s ? s + 1 : path;
}

/* Fills e from /proc/<pid>; returns 0 when the process is gone. */
static int read_process(const char *pid, PROCESSENTRY *e)
{
    char path[64], buf[8192];
    size_t n;
    FILE *f;
    snprintf(path, sizeof path, "/proc/%s/cmdline", pid);
    if (!(f = fopen(path, "rb"))) return 0;
    n = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[n] = 0;
    memset(e, 0, sizeof *e);
    e->dwSize = sizeof *e;
    e->cntUsage = 1;
    e->th32ProcessID = (uint32_t)strtoul(pid, NULL, 10);
    if (n > 0) {
        const char *name = base_name(buf);
        if (strncmp(name, "mono", 4) == 0)          /* mono, mono-sgen: name the program it runs */
            for (const char *arg = buf + strlen(buf) + 1; arg < buf + n; arg += strlen(arg) + 1)
                if (*arg != '-') { name = base_name(arg); break; }
        snprintf(e->szExeFile, MAX_PATH, "%s", name);
    } else {                                      /* kernel threads have no command line */
        snprintf(path, sizeof path, "/proc/%s/comm", pid);
        if (!(f = fopen(path, "r"))) return 0;
        if (!fgets(e->szExeFile, MAX_PATH, f)) e->szExeFile[0] = 0;
        fclose(f);
        e->szExeFile[strcspn(e->szExeFile, "\n")] = 0;
    }
    snprintf(path, sizeof path, "/proc/%s/stat", pid);
    if ((f = fopen(path, "r"))) {                 /* "pid (comm) state ppid ... num_threads(20th)" */
        if (fgets(buf, sizeof buf, f)) {
            char *p = strrchr(buf, ')');
            unsigned long ppid = 0; long threads = 0;
            if (p && sscanf(p + 1, " %*c %lu %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %ld",
                            &ppid, &threads) == 2) {
                e->th32ParentProcessID = (uint32_t)ppid;
                e->cntThreads = (uint32_t)threads;
            }
        }
        fclose(f);
    }
    return 1;
}

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t processId)
{
    snapshot *s;
    DIR *d;
    struct dirent *de;
    size_t cap = 256;
    (void)processId;
    if (!(flags & TH32CS_SNAPPROCESS)) { errno = ERROR_INVALID_PARAMETER; return (void *)-1; }
    if (!(d = opendir("/proc"))) return (void *)-1;
    s = calloc(1, sizeof *s);
    s->entries = malloc(cap * sizeof *s->entries);
    while ((de = readdir(d))) {
        if (!isdigit((unsigned char)de->d_name[0])) continue;
        if (s->count == cap) s->entries = realloc(s->entries, (cap *= 2) * sizeof *s->entries);
        if (read_process(de->d_name, &s->entries[s->count])) s->count++;
    }
    closedir(d);
    errno = 0;
    return s;
}

static int next_entry(snapshot *s, PROCESSENTRY *e)
{
    if (!s || s == (void *)-1) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!e || e->dwSize < sizeof *e) { errno = ERROR_BAD_LENGTH; return 0; }
    if (s->next >= s->count) { errno = ERROR_NO_MORE_FILES; return 0; }
    *e = s->entries[s->next++];
    errno = 0;
    return 1;
}

int Process32First(void *handle, PROCESSENTRY *e)
{
    if (handle && handle != (void *)-1) ((snapshot *)handle)->next = 0;
    return next_entry(handle, e);
}

int Process32Next(void *handle, PROCESSENTRY *e)
{
    return next_entry(handle, e);
}

int CloseToolhelp32Snapshot(void *handle)
{
    snapshot *s = handle;
    if (!s || s == (void *)-1) { errno = ERROR_INVALID_HANDLE; return 0; }
    free(s->entries);
    free(s);
    return 1;
}
