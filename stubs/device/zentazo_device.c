/*
 * Stand-in for the ZentaZo adapters and their kernel driver, for machines without Windows.
 *
 * ZentaZo.dll reaches the driver through the kernel32 functions that FileApi declares; on Mono,
 * ZentaZo.dll.config maps kernel32.dll to this library, which exports those functions only.
 * It is not the driver: each port is a loopback plug with a memory that keeps what was set.
 *
 * ZENTAZO_DEVICES   comma list of subtypes in hex, e.g. "5104,3612"; port N is the Nth entry.
 *                   Unset or empty: no adapters.
 * ZENTAZO_STATE_DIR folder of the saved defaults (ZentaZo<N>.cfg); TMPDIR or /tmp if unset.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_PORTS 16
#define CONFIG_SIZE 1024
#define DCB_SIZE 28
#define TIMEOUTS_SIZE 20
#define HANDLE_BASE 0x5A000000

#define ERROR_INVALID_FUNCTION 1
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87

#define MS_CTS_ON 0x0010
#define MS_DSR_ON 0x0020
#define MS_RLSD_ON 0x0080

/* Function numbers of ValneNia.Ioctls (0x800 + seed) on the adapter's device type. */
#define DEVICE_TYPE 0x9C41
#define FUNCTION_GET_HW_CFG 0x803
#define FUNCTION_SET_COM_CONFIG 0x807
#define FUNCTION_SAVE_COM_CONFIG 0x80F
#define FUNCTION_GET_COM_CONFIG 0x815

typedef struct
{
    uint32_t subtype;
    unsigned char config[CONFIG_SIZE];
    unsigned char dcb[DCB_SIZE];
    unsigned char timeouts[TIMEOUTS_SIZE];
    unsigned char *queue;
    size_t queued;
    int rts;
    int dtr;
} Port;

static Port ports[MAX_PORTS];
static int port_count;
static pthread_once_t loaded = PTHREAD_ONCE_INIT;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static __thread uint32_t last_error;

static void saved_path(int n, char *path, size_t size)
{
    const char *dir = getenv("ZENTAZO_STATE_DIR");
    if (dir == NULL || *dir == '\0')
        dir = getenv("TMPDIR");
    if (dir == NULL || *dir == '\0')
        dir = "/tmp";
    snprintf(path, size, "%s/ZentaZo%d.cfg", dir, n);
}

/* Each port starts from its saved default, as a board loads its stored default at power-up. */
static void load(void)
{
    const char *list = getenv("ZENTAZO_DEVICES");
    while (list != NULL && *list != '\0' && port_count < MAX_PORTS)
    {
        char *end;
        unsigned long subtype = strtoul(list, &end, 16);
        if (end == list)
            break;
        Port *port = &ports[port_count];
        port->subtype = (uint32_t)subtype;
        port->config[0] = 4; /* ConfigVersion 4, the rest zero, while none was saved */
        char path[4096];
        saved_path(port_count, path, sizeof path);
        FILE *file = fopen(path, "rb");
        if (file != NULL)
        {
            size_t read = fread(port->config, 1, CONFIG_SIZE, file);
            (void)read;
            fclose(file);
        }
        port_count++;
        list = *end == ',' ? end + 1 : end;
    }
}

static int fail(uint32_t error)
{
    last_error = error;
    return 0;
}

/* Locks and returns the port behind a handle, or fails with ERROR_INVALID_HANDLE. */
static Port *port_of(intptr_t handle)
{
    pthread_once(&loaded, load);
    if (handle < HANDLE_BASE || handle >= HANDLE_BASE + port_count)
    {
        fail(ERROR_INVALID_HANDLE);
        return NULL;
    }
    pthread_mutex_lock(&lock);
    return &ports[handle - HANDLE_BASE];
}

static int done(int result)
{
    pthread_mutex_unlock(&lock);
    return result;
}

static void copy_out(void *out, uint32_t out_size, const void *from, uint32_t from_size)
{
    memset(out, 0, out_size);
    memcpy(out, from, out_size < from_size ? out_size : from_size);
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
    uint32_t disposition, uint32_t flags, void *template_file)
{
    static const char prefix[] = "\\\\.\\ZentaZo";
    pthread_once(&loaded, load);
    if (name != NULL && strncmp(name, prefix, sizeof prefix - 1) == 0)
    {
        const char *digits = name + sizeof prefix - 1;
        char *end;
        long n = strtol(digits, &end, 10);
        if (end != digits && *end == '\0' && *digits != '-' && *digits != '+' && n < port_count)
            return HANDLE_BASE + n;
    }
    fail(ERROR_FILE_NOT_FOUND);
    return -1;
}

int DeviceIoControl(intptr_t handle, uint32_t code, void *in, uint32_t in_size, void *out,
    uint32_t out_size, uint32_t *returned, void *overlapped)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    uint32_t function = (code >> 2) & 0xFFF;
    if (code >> 16 != DEVICE_TYPE)
        function = 0;
    *returned = 0;
    switch (function)
    {
    case FUNCTION_GET_HW_CFG:
        if (out_size < sizeof port->subtype)
            return done(fail(ERROR_INVALID_PARAMETER));
        copy_out(out, out_size, &port->subtype, sizeof port->subtype);
        *returned = out_size;
        return done(1);
    case FUNCTION_GET_COM_CONFIG:
        copy_out(out, out_size, port->config, CONFIG_SIZE);
        *returned = out_size;
        return done(1);
    case FUNCTION_SET_COM_CONFIG:
        copy_out(port->config, CONFIG_SIZE, in, in_size);
        return done(1);
    case FUNCTION_SAVE_COM_CONFIG:
    {
        char path[4096];
        saved_path((int)(port - ports), path, sizeof path);
        FILE *file = fopen(path, "wb");
        if (file == NULL)
            return done(fail(ERROR_FILE_NOT_FOUND));
        size_t written = fwrite(in, 1, in_size < CONFIG_SIZE ? in_size : CONFIG_SIZE, file);
        if (fclose(file) != 0 || written == 0)
            return done(fail(ERROR_NOT_ENOUGH_MEMORY));
        return done(1);
    }
    default:
        return done(fail(ERROR_INVALID_FUNCTION));
    }
}

int GetCommState(intptr_t handle, void *dcb)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    memcpy(dcb, port->dcb, DCB_SIZE);
    return done(1);
}

int SetCommState(intptr_t handle, const void *dcb)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    memcpy(port->dcb, dcb, DCB_SIZE);
    return done(1);
}

int GetCommTimeouts(intptr_t handle, void *timeouts)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    memcpy(timeouts, port->timeouts, TIMEOUTS_SIZE);
    return done(1);
}

int SetCommTimeouts(intptr_t handle, const void *timeouts)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    memcpy(port->timeouts, timeouts, TIMEOUTS_SIZE);
    return done(1);
}

/* A loopback plug: what is written is read back in order. */
int WriteFile(intptr_t handle, const void *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    unsigned char *queue = realloc(port->queue, port->queued + count + 1);
    if (queue == NULL)
        return done(fail(ERROR_NOT_ENOUGH_MEMORY));
    memcpy(queue + port->queued, buffer, count);
    port->queue = queue;
    port->queued += count;
    *written = count;
    return done(1);
}

int ReadFile(intptr_t handle, void *buffer, uint32_t count, uint32_t *read, void *overlapped)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    size_t n = count < port->queued ? count : port->queued;
    memcpy(buffer, port->queue, n);
    memmove(port->queue, port->queue + n, port->queued - n);
    port->queued -= n;
    *read = (uint32_t)n;
    return done(1);
}

/* The plug loops RTS back to CTS, and DTR to DSR and RLSD. */
int EscapeCommFunction(intptr_t handle, uint32_t function)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    switch (function)
    {
    case 3: port->rts = 1; break; /* SETRTS */
    case 4: port->rts = 0; break; /* CLRRTS */
    case 5: port->dtr = 1; break; /* SETDTR */
    case 6: port->dtr = 0; break; /* CLRDTR */
    default: return done(fail(ERROR_INVALID_PARAMETER));
    }
    return done(1);
}

int GetCommModemStatus(intptr_t handle, uint32_t *status)
{
    Port *port = port_of(handle);
    if (port == NULL)
        return 0;
    *status = (port->rts ? MS_CTS_ON : 0) | (port->dtr ? MS_DSR_ON | MS_RLSD_ON : 0);
    return done(1);
}

uint32_t GetLastError(void)
{
    return last_error;
}
