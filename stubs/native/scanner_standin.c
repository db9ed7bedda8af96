/*
 * Stand-in for the scanners' native side: the A6 SDK (A6Native\Plsk_A6.dll and
 * WS600Native\Plsk_A6.dll), the S602 SDK (ScanAdvanced.dll) and the part of Windows' setupapi.dll
 * that Win32 calls. No scanner, driver or USB bus exists here: every call reads the bench folder
 * named by SCANNER_BENCH (see "The bench" in README.md) and does the device's work on it.
 * Built with: gcc -shared -fPIC -pthread -o libscanner_standin.so scanner_standin.c
 */
#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

/* ---- The bench ---- */

static void bench_path(char *out, size_t size, const char *name)
{
    const char *bench = getenv("SCANNER_BENCH");
    snprintf(out, size, "%s/%s", bench && *bench ? bench : ".", name);
}

static int bench_exists(const char *name)
{
    char path[4096];
    struct stat st;
    bench_path(path, sizeof path, name);
    return stat(path, &st) == 0;
}

#define MAX_DEVICES 32

typedef struct
{
    unsigned vid, pid;
    int has_driver;
} usb_device;

/* The lines of `usb`: VID_xxxx&PID_yyyy, then " nodriver" when the driver is missing */
static int read_usb(usb_device *devices, int max)
{
    char path[4096], line[256];
    int count = 0;
    bench_path(path, sizeof path, "usb");
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (count < max && fgets(line, sizeof line, f))
    {
        usb_device d;
        if (sscanf(line, " VID_%x&PID_%x", &d.vid, &d.pid) != 2)
            continue;
        d.has_driver = strstr(line, "nodriver") == NULL;
        devices[count++] = d;
    }
    fclose(f);
    return count;
}

static int device_present(void)
{
    usb_device d;
    return read_usb(&d, 1) > 0;
}

static int is_bmp(const char *name)
{
    size_t n = strlen(name);
    return n > 4 && strcasecmp(name + n - 4, ".bmp") == 0;
}

/* The first sheet of `feeder/` in name order, or 0 when the feeder is empty */
static int first_sheet(char *out, size_t size)
{
    char dir[4096];
    struct dirent **names;
    bench_path(dir, sizeof dir, "feeder");
    int n = scandir(dir, &names, NULL, alphasort);
    int found = 0;
    for (int i = 0; i < n; i++)
    {
        if (!found && is_bmp(names[i]->d_name))
        {
            snprintf(out, size, "%s/%s", dir, names[i]->d_name);
            found = 1;
        }
        free(names[i]);
    }
    if (n >= 0)
        free(names);
    return found;
}

static int paper_on(void)
{
    char sheet[4096];
    return first_sheet(sheet, sizeof sheet);
}

/* A pressed button: reports the id in `button` once, when it is one of the asked ids */
static int take_button(int wanted, int *id)
{
    char path[4096];
    bench_path(path, sizeof path, "button");
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    int value = 0;
    int ok = fscanf(f, "%d", &value) == 1;
    fclose(f);
    if (!ok || (wanted >= 0 && value != wanted))
        return 0;
    unlink(path);
    *id = value;
    return 1;
}

static uint32_t le32(const uint8_t *p)
{
    return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

/* Reads a 24-bit uncompressed BMP into top-down BGR lines */
static uint8_t *load_bmp(const char *path, int *width, int *height)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    uint8_t header[54];
    uint8_t *pixels = NULL;
    if (fread(header, 1, sizeof header, f) == sizeof header && header[0] == 'B' && header[1] == 'M'
        && (header[28] | header[29] << 8) == 24 && le32(header + 30) == 0)
    {
        int w = (int32_t)le32(header + 18), h = (int32_t)le32(header + 22);
        int bottom_up = h > 0;
        if (h < 0)
            h = -h;
        size_t stride = ((size_t)w * 3 + 3) & ~(size_t)3;
        pixels = malloc((size_t)w * h * 3);
        uint8_t *row = malloc(stride);
        fseek(f, le32(header + 10), SEEK_SET);
        for (int y = 0; y < h; y++)
        {
            if (fread(row, 1, stride, f) != stride)
            {
                free(pixels);
                pixels = NULL;
                break;
            }
            memcpy(pixels + (size_t)(bottom_up ? h - 1 - y : y) * w * 3, row, (size_t)w * 3);
        }
        free(row);
        *width = w;
        *height = h;
    }
    fclose(f);
    return pixels;
}

/* ---- A6 SDK ---- */

typedef void (*scan_callback)(void *buffer, uint32_t lines, uint32_t status);

static volatile int abort_scan;

void IO_GetVidPid(uint64_t *vid, uint64_t *pid)
{
    usb_device d;
    if (read_usb(&d, 1) > 0)
    {
        *vid = d.vid;
        *pid = d.pid;
    }
}

int IO_IsCalibrationNeeded(void)
{
    return !bench_exists("calibrated");
}

int IO_CalibrateScanner(int index)
{
    char path[4096];
    (void)index;
    if (!device_present() || !paper_on())
        return 0;
    bench_path(path, sizeof path, "calibrated");
    FILE *f = fopen(path, "w");
    if (!f)
        return 0;
    fclose(f);
    return 1;
}

int IO_IsPaperOn(void)
{
    return device_present() && paper_on();
}

int IO_A6IsButtonOn(void)
{
    int id;
    return device_present() && take_button(0, &id);
}

int IO_IsButtonOn(void)
{
    int id;
    return device_present() && take_button(1, &id);
}

void IO_FeedOn(void)
{
}

void IO_AbortScan(void)
{
    abort_scan = 1;
}

/* The first card laid on a black page of width x height, handed over lines_per_block lines at a time */
int IO_ScanEx(uint16_t bits_per_pixel, uint16_t dpi, uint16_t height, uint16_t width, uint16_t lines_per_block,
              scan_callback callback, uint16_t scan_mode, uint16_t min_line)
{
    char sheet[4096];
    int card_width, card_height;
    (void)bits_per_pixel; (void)dpi; (void)scan_mode; (void)min_line;
    if (!device_present() || !first_sheet(sheet, sizeof sheet) || lines_per_block == 0)
        return 0;
    uint8_t *card = load_bmp(sheet, &card_width, &card_height);
    if (!card)
        return 0;

    size_t line_size = (size_t)width * 3;
    uint8_t *page = calloc((size_t)height, line_size);
    int left = card_width < width ? (width - card_width) / 2 : 0;
    int top = card_height < height ? (height - card_height) / 2 : 0;
    for (int y = 0; y < card_height && top + y < height; y++)
    {
        int count = card_width < width - left ? card_width : width - left;
        memcpy(page + (size_t)(top + y) * line_size + (size_t)left * 3, card + (size_t)y * card_width * 3, (size_t)count * 3);
    }
    free(card);

    abort_scan = 0;
    int lines = 0;
    for (; lines + lines_per_block <= height && !abort_scan; lines += lines_per_block)
        callback(page + (size_t)lines * line_size, lines_per_block, 0);
    free(page);
    return lines;
}

/* ---- S602 SDK ---- */

enum
{
    SCANAPI_SUCCESS = 0,
    SCANAPI_GENERAL_ERROR = -89,
    SCANAPI_SCANNER_NOT_FOUND = -90,
    SCANAPI_DRIVER_PAPER_NOT_READY = -97,
    SCANAPI_DRIVER_PAPER_JAM = -98,
    SCANAPI_DRIVER_BAD_SEQUENCE = -94
};

enum { PAPER_NO_PAPER = 0, PAPER_READY = 1, PAPER_JAM = 5 };
enum { REQUEST_PAPER = 4 };
enum { EVENTID_BUTTON = 2 };

typedef struct { uint16_t major, minor, release, built; } version_info;
typedef struct { int32_t source; uint32_t lens; } input_source;

#pragma pack(push, 1)
typedef struct
{
    uint16_t request;
    int32_t lamp_status;
    uint32_t time_to_lamp_stable;
    uint32_t stable_time_for_lamp;
    int32_t module_status;
    int32_t paper_status;
} device_status;
#pragma pack(pop)

typedef int (*event_callback)(int event, int param, void *user_data);

static int registered;
static event_callback event_fn;
static void *event_user_data;
static pthread_t event_thread;
static volatile int event_running;
static pthread_mutex_t event_lock = PTHREAD_MUTEX_INITIALIZER;

static int sdk_register(version_info *version)
{
    if (!version)
        return SCANAPI_GENERAL_ERROR;
    registered = 1;
    return SCANAPI_SUCCESS;
}

static int sdk_unregister(void)
{
    if (!registered)
        return SCANAPI_DRIVER_BAD_SEQUENCE;
    registered = 0;
    return SCANAPI_SUCCESS;
}

static int sdk_lock(int lock)
{
    (void)lock;
    return registered ? SCANAPI_SUCCESS : SCANAPI_DRIVER_BAD_SEQUENCE;
}

static int sdk_test_unit_ready(void)
{
    if (!registered)
        return SCANAPI_DRIVER_BAD_SEQUENCE;
    return device_present() ? SCANAPI_SUCCESS : SCANAPI_SCANNER_NOT_FOUND;
}

static int sdk_get_device_status(input_source source, device_status *status)
{
    (void)source;
    if (!registered)
        return SCANAPI_DRIVER_BAD_SEQUENCE;
    if (!device_present())
        return SCANAPI_SCANNER_NOT_FOUND;
    if (status->request & REQUEST_PAPER)
        status->paper_status = bench_exists("jam") ? PAPER_JAM : paper_on() ? PAPER_READY : PAPER_NO_PAPER;
    return SCANAPI_SUCCESS;
}

/* Writes the shading files that the library looks for */
static int sdk_do_calibration(int source)
{
    static const char *files[] = { "SC300.shd", "SC600.shd", "SC1200.shd" };
    const char *dir = "/usr/share/Sollano/7p3U";
    char path[4096];
    (void)source;
    if (!registered)
        return SCANAPI_DRIVER_BAD_SEQUENCE;
    if (!device_present())
        return SCANAPI_SCANNER_NOT_FOUND;
    if (bench_exists("jam"))
        return SCANAPI_DRIVER_PAPER_JAM;
    if (!paper_on())
        return SCANAPI_DRIVER_PAPER_NOT_READY;
    mkdir("/usr/share/Sollano", 0755);
    mkdir(dir, 0755);
    for (int i = 0; i < 3; i++)
    {
        snprintf(path, sizeof path, "%s/%s", dir, files[i]);
        FILE *f = fopen(path, "w");
        if (!f)
            return SCANAPI_GENERAL_ERROR;
        fputs("shading\n", f);
        fclose(f);
    }
    return SCANAPI_SUCCESS;
}

/* Reports each button press to the registered callback */
static void *event_loop(void *unused)
{
    (void)unused;
    while (event_running)
    {
        int id;
        pthread_mutex_lock(&event_lock);
        if (event_fn && device_present() && take_button(-1, &id))
            event_fn(EVENTID_BUTTON, id, event_user_data);
        pthread_mutex_unlock(&event_lock);
        usleep(50000);
    }
    return NULL;
}

static int sdk_scanner_event_callback(event_callback fn, void *user_data, int set)
{
    if (!registered)
        return SCANAPI_DRIVER_BAD_SEQUENCE;
    if (set)
    {
        pthread_mutex_lock(&event_lock);
        event_fn = fn;
        event_user_data = user_data;
        pthread_mutex_unlock(&event_lock);
        if (!event_running)
        {
            event_running = 1;
            pthread_create(&event_thread, NULL, event_loop, NULL);
        }
    }
    else if (event_running)
    {
        event_running = 0;
        pthread_join(event_thread, NULL);
        event_fn = NULL;
    }
    return SCANAPI_SUCCESS;
}

/* Laid out as SCANAPI_FUNCTION_TABLE: 45 slots, the ones S602Manager calls filled */
static struct
{
    void *slot[45];
} function_table;

void *SAA_GetFunctionTable(void)
{
    function_table.slot[0] = (void *)sdk_register;
    function_table.slot[1] = (void *)sdk_unregister;
    function_table.slot[2] = (void *)sdk_lock;
    function_table.slot[4] = (void *)sdk_get_device_status;
    function_table.slot[10] = (void *)sdk_test_unit_ready;
    function_table.slot[24] = (void *)sdk_do_calibration;
    function_table.slot[30] = (void *)sdk_scanner_event_callback;
    return &function_table;
}

/* ---- setupapi.dll ---- */

#define ERROR_INVALID_DATA 13
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define SPDRP_DRIVER 9
#define REG_SZ 1

typedef struct
{
    uint32_t size;
    uint8_t class_guid[16];
    uint32_t dev_inst;
    uintptr_t reserved;
} devinfo_data;

typedef struct
{
    int count;
    usb_device devices[MAX_DEVICES];
} device_list;

/* Writes an ASCII string as UTF-16 with its terminator; 0 when it does not fit */
static int put_utf16(uint16_t *out, uint32_t capacity, const char *text, uint32_t *required)
{
    uint32_t n = (uint32_t)strlen(text) + 1;
    if (required)
        *required = n;
    if (!out || capacity < n)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    for (uint32_t i = 0; i < n; i++)
        out[i] = (uint16_t)text[i];
    return 1;
}

static usb_device *find_member(device_list *list, devinfo_data *data)
{
    if (!list || !data || data->size != sizeof(devinfo_data) || data->dev_inst >= (uint32_t)list->count)
    {
        errno = ERROR_INVALID_DATA;
        return NULL;
    }
    return &list->devices[data->dev_inst];
}

void *SetupDiGetClassDevsW(const void *class_guid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    (void)class_guid; (void)parent; (void)flags;
    device_list *list = calloc(1, sizeof *list);
    /* Only the USB enumerator has devices here */
    if (enumerator && (enumerator[0] | 0x20) == 'u' && (enumerator[1] | 0x20) == 's' && (enumerator[2] | 0x20) == 'b' && !enumerator[3])
        list->count = read_usb(list->devices, MAX_DEVICES);
    return list;
}

int SetupDiEnumDeviceInfo(device_list *list, uint32_t index, devinfo_data *data)
{
    if (!list || !data || data->size != sizeof(devinfo_data))
    {
        errno = ERROR_INVALID_DATA;
        return 0;
    }
    if (index >= (uint32_t)list->count)
    {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    memset(data->class_guid, 0, sizeof data->class_guid);
    data->dev_inst = index;
    return 1;
}

int SetupDiGetDeviceInstanceIdW(device_list *list, devinfo_data *data, uint16_t *buffer, uint32_t size, uint32_t *required)
{
    char id[64];
    usb_device *d = find_member(list, data);
    if (!d)
        return 0;
    snprintf(id, sizeof id, "USB\\VID_%04X&PID_%04X\\%u", d->vid, d->pid, data->dev_inst + 1);
    return put_utf16(buffer, size, id, required);
}

int SetupDiGetDeviceRegistryPropertyW(device_list *list, devinfo_data *data, uint32_t property, uint32_t *type,
                                      uint8_t *buffer, uint32_t size, uint32_t *required)
{
    char key[80];
    uint32_t chars = 0;
    usb_device *d = find_member(list, data);
    if (!d)
        return 0;
    if (property != SPDRP_DRIVER || !d->has_driver)
    {
        errno = ERROR_INVALID_DATA;
        return 0;
    }
    snprintf(key, sizeof key, "{6bdd1fc6-810f-11d0-bec7-08002be2092f}\\%04u", data->dev_inst);
    if (type)
        *type = REG_SZ;
    int ok = put_utf16((uint16_t *)buffer, size / 2, key, &chars);
    if (required)
        *required = chars * 2;
    return ok;
}

int SetupDiDestroyDeviceInfoList(device_list *list)
{
    free(list);
    return 1;
}
