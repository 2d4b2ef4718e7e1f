/*
 * Stand-in for the Windows print spooler API (winspool.drv) and the port monitors behind it, built as
 * libwinspool.drv.so, the file name that Mono's DllImport("winspool.drv") finds beside the calling
 * assembly. It keeps the machine's monitors, ports and printers in one text file
 * (SPOOLER_STATE_FILE, else /usr/share/PrintSpoolerStandIn/spooler.txt), one tab-separated record a
 * line, locked while a call reads and rewrites it, so that every process sees what another did:
 *   M  name  environment  dll                        a port monitor
 *   P  name  monitor  configuration                  a port, added through its monitor's XcvData
 *   R  name  share  port  driver  comment  location  sepfile  printprocessor  datatype  parameters
 *      attributes  priority  defaultpriority  starttime  untiltime            a printer
 * A new file starts with the monitor that the spooler itself brings, "Local Port". Strings are UTF-8
 * (Mono marshals CharSet.Auto as UTF-8 here); XcvData's input is UTF-16, as the monitors read it.
 * Failures set errno to the Win32 error code, which Mono hands to Marshal.GetLastWin32Error for
 * SetLastError=true imports.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef int BOOL;

#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define ERROR_ALREADY_EXISTS 183
#define RPC_S_SERVER_UNAVAILABLE 1722
#define ERROR_UNKNOWN_PORT 1796
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_PRINTER_ALREADY_EXISTS 1802
#define ERROR_UNKNOWN_PRINT_MONITOR 3000
#define ERROR_PRINT_MONITOR_ALREADY_INSTALLED 3006
#define ERROR_PRINT_MONITOR_IN_USE 3008

#define PRINTER_ENUM_LOCAL 0x2
#define DELETE_ACCESS 0x10000
#define PRINTER_ALL_ACCESS 0xF000C

typedef struct { char *pName, *pEnvironment, *pDLLName; } MONITOR_INFO_2;

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct { char *pDatatype; void *pDevMode; DWORD DesiredAccess; } PRINTER_DEFAULTS;

/* What OpenPrinter and AddPrinter hand out: a monitor's Xcv interface or a printer, by name. */
typedef struct { int xcv; DWORD access; char name[]; } HANDLE_DATA;

#define FIELDS 16
#define PRINTER_STRINGS 10 /* printer fields 0..9 are strings, 10..14 numbers */
typedef struct { char kind; char *f[FIELDS]; } RECORD;

static RECORD *records;
static int count;
static int state_fd = -1;

/* Ends a call: releases the state file and sets the last error (0 on success). */
static int finish(int result, int error)
{
    for (int i = 0; i < count; i++)
        for (int j = 0; j < FIELDS; j++)
            free(records[i].f[j]);
    free(records);
    records = NULL;
    count = 0;
    if (state_fd >= 0)
        close(state_fd);
    state_fd = -1;
    errno = error;
    return result;
}

static int add_record(char kind, const char **values, int n)
{
    records = realloc(records, (count + 1) * sizeof(RECORD));
    RECORD *r = &records[count];
    r->kind = kind;
    for (int j = 0; j < FIELDS; j++)
        r->f[j] = strdup(j < n && values[j] ? values[j] : "");
    return count++;
}

static void remove_record(int i)
{
    for (int j = 0; j < FIELDS; j++)
        free(records[i].f[j]);
    records[i] = records[--count];
}

/* Names of monitors, ports and printers compare without regard to case, as on Windows. */
static int find(char kind, const char *name)
{
    for (int i = 0; i < count; i++)
        if (records[i].kind == kind && strcasecmp(records[i].f[0], name) == 0)
            return i;
    return -1;
}

/* Opens and locks the state file and reads its records; 0 when the file cannot be had. */
static int load(void)
{
    const char *path = getenv("SPOOLER_STATE_FILE");
    if (!path || !*path) {
        path = "/usr/share/PrintSpoolerStandIn/spooler.txt";
        mkdir("/usr/share/PrintSpoolerStandIn", 0755);
    }
    state_fd = open(path, O_RDWR | O_CREAT, 0644);
    if (state_fd < 0 || flock(state_fd, LOCK_EX) != 0)
        return 0;
    FILE *in = fdopen(dup(state_fd), "r");
    char line[8192];
    while (in && fgets(line, sizeof line, in)) {
        line[strcspn(line, "\n")] = 0;
        const char *values[FIELDS] = { 0 };
        int n = 0;
        char *rest = line + 1;
        while (n < FIELDS && *rest == '\t') {
            *rest++ = 0;
            values[n++] = rest;
            rest += strcspn(rest, "\t");
        }
        if (n > 0)
            add_record(line[0], values, n);
    }
    if (in)
        fclose(in);
    if (count == 0) {
        const char *local_port[] = { "Local Port", "Windows x64", "localspl.dll" };
        add_record('M', local_port, 3);
    }
    return 1;
}

static void save(void)
{
    FILE *out = fdopen(dup(state_fd), "w");
    ftruncate(state_fd, 0);
    lseek(state_fd, 0, SEEK_SET);
    for (int i = 0; i < count; i++) {
        fputc(records[i].kind, out);
        int n = records[i].kind == 'R' ? 15 : 3;
        for (int j = 0; j < n; j++)
            fprintf(out, "\t%s", records[i].f[j]);
        fputc('\n', out);
    }
    fclose(out);
}

/* Copies a string into the string area that follows the structures in a caller's buffer. */
static char *pack(char **next, const char *s)
{
    char *p = *next;
    strcpy(p, s);
    *next += strlen(s) + 1;
    return p;
}

/* UTF-16LE bytes from XcvData's input, up to the first null, as a UTF-8 string. */
static char *from_utf16(const unsigned char *data, DWORD size)
{
    char *s = malloc(size * 2 + 1), *p = s;
    for (DWORD i = 0; i + 1 < size; i += 2) {
        unsigned c = data[i] | (data[i + 1] << 8);
        if (c == 0)
            break;
        if (c < 0x80)
            *p++ = c;
        else if (c < 0x800) {
            *p++ = 0xC0 | (c >> 6);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xE0 | (c >> 12);
            *p++ = 0x80 | ((c >> 6) & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return s;
}

static HANDLE_DATA *new_handle(int xcv, DWORD access, const char *name)
{
    HANDLE_DATA *h = malloc(sizeof(HANDLE_DATA) + strlen(name) + 1);
    h->xcv = xcv;
    h->access = access;
    strcpy(h->name, name);
    return h;
}

static HANDLE_DATA *no_handle(int error)
{
    finish(0, error);
    return NULL;
}

BOOL AddMonitor(const char *pName, DWORD Level, MONITOR_INFO_2 *pMonitors)
{
    if (Level != 2)
        return finish(0, ERROR_INVALID_LEVEL);
    if (!pMonitors || !pMonitors->pName || !pMonitors->pDLLName)
        return finish(0, ERROR_INVALID_PARAMETER);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    if (find('M', pMonitors->pName) >= 0)
        return finish(0, ERROR_PRINT_MONITOR_ALREADY_INSTALLED);
    const char *values[] = { pMonitors->pName, pMonitors->pEnvironment ? pMonitors->pEnvironment : "Windows x64", pMonitors->pDLLName };
    add_record('M', values, 3);
    save();
    return finish(1, 0);
}

/* Removes the monitor and its ports; refused while a printer still prints to one of them. */
BOOL DeleteMonitor(const char *pName, const char *pEnvironment, const char *pMonitorName)
{
    if (!pMonitorName)
        return finish(0, ERROR_INVALID_PARAMETER);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    int monitor = find('M', pMonitorName);
    if (monitor < 0)
        return finish(0, ERROR_UNKNOWN_PRINT_MONITOR);
    for (int i = 0; i < count; i++)
        if (records[i].kind == 'R') {
            int port = find('P', records[i].f[2]);
            if (port >= 0 && strcasecmp(records[port].f[1], pMonitorName) == 0)
                return finish(0, ERROR_PRINT_MONITOR_IN_USE);
        }
    remove_record(monitor);
    for (int i = count - 1; i >= 0; i--)
        if (records[i].kind == 'P' && strcasecmp(records[i].f[1], pMonitorName) == 0)
            remove_record(i);
    save();
    return finish(1, 0);
}

/* Level 2 only. Too small a buffer fails with ERROR_INSUFFICIENT_BUFFER and the size needed. */
BOOL EnumMonitors(const char *pName, DWORD Level, unsigned char *pMonitors, DWORD cbBuf, DWORD *pcbNeeded, DWORD *pcReturned)
{
    if (Level != 2)
        return finish(0, ERROR_INVALID_LEVEL);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    DWORD needed = 0, n = 0;
    for (int i = 0; i < count; i++)
        if (records[i].kind == 'M') {
            n++;
            needed += sizeof(MONITOR_INFO_2);
            for (int j = 0; j < 3; j++)
                needed += strlen(records[i].f[j]) + 1;
        }
    *pcbNeeded = needed;
    *pcReturned = 0;
    if (cbBuf < needed || (needed && !pMonitors))
        return finish(0, ERROR_INSUFFICIENT_BUFFER);
    MONITOR_INFO_2 *info = (MONITOR_INFO_2 *)pMonitors;
    char *next = (char *)(info + n);
    for (int i = 0; i < count; i++)
        if (records[i].kind == 'M') {
            info->pName = pack(&next, records[i].f[0]);
            info->pEnvironment = pack(&next, records[i].f[1]);
            info->pDLLName = pack(&next, records[i].f[2]);
            info++;
        }
    *pcReturned = n;
    return finish(1, 0);
}

/* Level 2 only; this machine has local printers alone, so other flags list none. */
BOOL EnumPrinters(DWORD Flags, const char *Name, DWORD Level, unsigned char *pPrinterEnum, DWORD cbBuf, DWORD *pcbNeeded, DWORD *pcReturned)
{
    if (Level != 2)
        return finish(0, ERROR_INVALID_LEVEL);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    DWORD needed = 0, n = 0;
    for (int i = 0; i < count; i++)
        if (records[i].kind == 'R' && (Flags & PRINTER_ENUM_LOCAL)) {
            n++;
            needed += sizeof(PRINTER_INFO_2);
            for (int j = 0; j < PRINTER_STRINGS; j++)
                needed += strlen(records[i].f[j]) + 1;
        }
    *pcbNeeded = needed;
    *pcReturned = 0;
    if (cbBuf < needed || (needed && !pPrinterEnum))
        return finish(0, ERROR_INSUFFICIENT_BUFFER);
    PRINTER_INFO_2 *info = (PRINTER_INFO_2 *)pPrinterEnum;
    char *next = (char *)(info + n);
    for (int i = 0; i < count; i++)
        if (records[i].kind == 'R' && (Flags & PRINTER_ENUM_LOCAL)) {
            char **f = records[i].f;
            memset(info, 0, sizeof *info);
            char **strings[PRINTER_STRINGS] = { &info->pPrinterName, &info->pShareName, &info->pPortName, &info->pDriverName,
                &info->pComment, &info->pLocation, &info->pSepFile, &info->pPrintProcessor, &info->pDatatype, &info->pParameters };
            for (int j = 0; j < PRINTER_STRINGS; j++)
                *strings[j] = pack(&next, f[j]);
            info->Attributes = strtoul(f[10], NULL, 10);
            info->Priority = strtoul(f[11], NULL, 10);
            info->DefaultPriority = strtoul(f[12], NULL, 10);
            info->StartTime = strtoul(f[13], NULL, 10);
            info->UntilTime = strtoul(f[14], NULL, 10);
            info++;
        }
    *pcReturned = n;
    return finish(1, 0);
}

/* Opens a printer by name, or a monitor's Xcv interface by "[server],XcvMonitor <name>". */
BOOL OpenPrinter(const char *pPrinterName, HANDLE_DATA **phPrinter, PRINTER_DEFAULTS *pDefault)
{
    if (!pPrinterName || !phPrinter)
        return finish(0, ERROR_INVALID_PRINTER_NAME);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    const char *xcv = strstr(pPrinterName, ",XcvMonitor ");
    const char *name = xcv ? xcv + strlen(",XcvMonitor ") : pPrinterName;
    if (find(xcv ? 'M' : 'R', name) < 0)
        return finish(0, ERROR_INVALID_PRINTER_NAME);
    *phPrinter = new_handle(xcv != NULL, pDefault ? pDefault->DesiredAccess : 0, name);
    return finish(1, 0);
}

BOOL ClosePrinter(HANDLE_DATA *hPrinter)
{
    if (!hPrinter)
        return finish(0, ERROR_INVALID_HANDLE);
    free(hPrinter);
    return finish(1, 0);
}

/* Needs a printer handle opened with delete access (PRINTER_ALL_ACCESS holds it). */
BOOL DeletePrinter(HANDLE_DATA *hPrinter)
{
    if (!hPrinter || hPrinter->xcv)
        return finish(0, ERROR_INVALID_HANDLE);
    if (!(hPrinter->access & DELETE_ACCESS))
        return finish(0, ERROR_ACCESS_DENIED);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    int printer = find('R', hPrinter->name);
    if (printer < 0)
        return finish(0, ERROR_INVALID_PRINTER_NAME);
    remove_record(printer);
    save();
    return finish(1, 0);
}

/* Adds a printer (level 2) on an existing port and returns a handle to it with full access. */
HANDLE_DATA *AddPrinter(const char *pName, DWORD Level, PRINTER_INFO_2 *p)
{
    if (Level != 2)
        return no_handle(ERROR_INVALID_LEVEL);
    if (!p || !p->pPrinterName || !p->pPortName || !p->pDriverName || !p->pPrintProcessor)
        return no_handle(ERROR_INVALID_PARAMETER);
    if (!load())
        return no_handle(RPC_S_SERVER_UNAVAILABLE);
    if (find('P', p->pPortName) < 0)
        return no_handle(ERROR_UNKNOWN_PORT);
    if (find('R', p->pPrinterName) >= 0)
        return no_handle(ERROR_PRINTER_ALREADY_EXISTS);
    char numbers[5][12];
    DWORD n[5] = { p->Attributes, p->Priority, p->DefaultPriority, p->StartTime, p->UntilTime };
    for (int j = 0; j < 5; j++)
        snprintf(numbers[j], sizeof numbers[j], "%u", n[j]);
    const char *values[] = { p->pPrinterName, p->pShareName, p->pPortName, p->pDriverName, p->pComment, p->pLocation,
        p->pSepFile, p->pPrintProcessor, p->pDatatype, p->pParameters, numbers[0], numbers[1], numbers[2], numbers[3], numbers[4] };
    add_record('R', values, 15);
    save();
    HANDLE_DATA *h = new_handle(0, PRINTER_ALL_ACCESS, p->pPrinterName);
    finish(1, 0);
    return h;
}

/*
 * The monitor's commands: "AddPort" (input: the port name) and "ConfigureCloudPort" (input:
 * "port:address,pdl", kept as the port's configuration). The call succeeds when it reaches the
 * monitor; the monitor's own result is in *pdwStatus.
 */
BOOL XcvData(HANDLE_DATA *hXcv, const char *pszDataName, const unsigned char *pInputData, DWORD cbInputData,
             unsigned char *pOutputData, DWORD cbOutputData, DWORD *pcbOutputNeeded, DWORD *pdwStatus)
{
    if (!hXcv || !hXcv->xcv)
        return finish(0, ERROR_INVALID_HANDLE);
    if (!pszDataName || !pdwStatus || !pcbOutputNeeded)
        return finish(0, ERROR_INVALID_PARAMETER);
    if (!load())
        return finish(0, RPC_S_SERVER_UNAVAILABLE);
    *pcbOutputNeeded = 0;
    char *input = from_utf16(pInputData ? pInputData : (const unsigned char *)"", pInputData ? cbInputData : 0);
    if (strcmp(pszDataName, "AddPort") == 0) {
        const char *values[] = { input, hXcv->name, "" };
        *pdwStatus = find('P', input) >= 0 ? ERROR_ALREADY_EXISTS : 0;
        if (*pdwStatus == 0) {
            add_record('P', values, 3);
            save();
        }
    } else if (strcmp(pszDataName, "ConfigureCloudPort") == 0) {
        char *config = strchr(input, ':');
        if (config)
            *config++ = 0;
        int port = config ? find('P', input) : -1;
        *pdwStatus = port >= 0 && strcasecmp(records[port].f[1], hXcv->name) == 0 ? 0 : ERROR_UNKNOWN_PORT;
        if (*pdwStatus == 0) {
            free(records[port].f[2]);
            records[port].f[2] = strdup(config);
            save();
        }
    } else
        *pdwStatus = ERROR_INVALID_PARAMETER;
    free(input);
    return finish(1, 0);
}
