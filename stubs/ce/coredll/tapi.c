/* Stand-in for the Windows CE coredll.dll telephony (TAPI) calls and OpenProcess.
 * This machine has no telephone line: TAPI starts with no line devices, so every call on a
 * device or line fails as TAPI fails for a device id or line handle that does not exist. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>
#include "handle.h"

#define LINEERR_BADDEVICEID 0x80000002u
#define LINEERR_INVALAPPHANDLE 0x80000015u
#define LINEERR_INVALLINEHANDLE 0x8000002Bu
#define LINEERR_INVALPOINTER 0x80000035u
#define ERROR_INVALID_PARAMETER 87

int32_t lineInitializeEx(void **hLineApp, void *hInstance, void *callback, const uint16_t *appName,
                         uint32_t *numDevices, uint32_t *apiVersion, void *parameters)
{
    (void)hInstance; (void)callback; (void)appName; (void)apiVersion; (void)parameters;
    if (!hLineApp || !numDevices) return (int32_t)LINEERR_INVALPOINTER;
    *hLineApp = malloc(1);
    *numDevices = 0;
    return 0;
}

int32_t lineNegotiateAPIVersion(void *hLineApp, uint32_t deviceId, uint32_t low, uint32_t high,
                                uint32_t *apiVersion, void *extensionId)
{
    (void)hLineApp; (void)deviceId; (void)low; (void)high; (void)apiVersion; (void)extensionId;
    return (int32_t)LINEERR_BADDEVICEID;
}

int32_t lineGetDevCaps(void *hLineApp, uint32_t deviceId, uint32_t apiVersion, uint32_t extVersion, void *caps)
{
    (void)hLineApp; (void)deviceId; (void)apiVersion; (void)extVersion; (void)caps;
    return (int32_t)LINEERR_BADDEVICEID;
}

int32_t lineOpen(void *hLineApp, uint32_t deviceId, void **hLine, uint32_t apiVersion, uint32_t extVersion,
                 uint32_t callbackInstance, uint32_t privileges, uint32_t mediaModes, void *callParams)
{
    (void)hLineApp; (void)deviceId; (void)apiVersion; (void)extVersion; (void)callbackInstance;
    (void)privileges; (void)mediaModes; (void)callParams;
    if (hLine) *hLine = NULL;
    return (int32_t)LINEERR_BADDEVICEID;
}

int32_t lineMakeCall(void *hLine, void **hCall, const uint16_t *address, uint32_t countryCode, void *callParams)
{
    (void)hLine; (void)address; (void)countryCode; (void)callParams;
    if (hCall) *hCall = NULL;
    return (int32_t)LINEERR_INVALLINEHANDLE;
}

int32_t lineClose(void *hLine)
{
    (void)hLine;
    return (int32_t)LINEERR_INVALLINEHANDLE;
}

int32_t lineShutdown(void *hLineApp)
{
    if (!hLineApp) return (int32_t)LINEERR_INVALAPPHANDLE;
    free(hLineApp);
    return 0;
}

typedef struct { ce_handle base; uint32_t pid; } ce_process;

static int close_process(ce_handle *h) { (void)h; return 1; }

/* A handle to a running process; there is none for a process that does not run. */
void *OpenProcess(uint32_t desiredAccess, int inherit, uint32_t processId)
{
    char path[32];
    ce_process *p;
    (void)desiredAccess; (void)inherit;
    snprintf(path, sizeof path, "/proc/%u", processId);
    if (processId == 0 || access(path, F_OK) != 0) { errno = ERROR_INVALID_PARAMETER; return NULL; }
    if (!(p = malloc(sizeof *p))) { errno = ENOMEM; return NULL; }
    p->base.state = CE_HANDLE_OPEN;
    p->base.close = close_process;
    p->pid = processId;
    errno = 0;
    return p;
}
