/* Stands in for the parts of the phone with no window or store behind them: its screen's
 * metrics, kernel events and handles, the shell's files and notification tray (coredll.dll,
 * aygshell.dll) and the HTC G-sensor driver (HTCSensorSDK.dll), each kept here as the phone's
 * state. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* The phone's screen: QVGA portrait, and its scroll bars' width. */
static const int screen_width = 240, screen_height = 320, scroll_bar_width = 13;

/* The screen's orientation in degrees, set by the managed half (SystemSettings.ScreenOrientation):
 * turned by 90 or 270 the screen is landscape. */
static int screen_angle;

void stand_in_rotate(int angle)
{
    screen_angle = angle;
}

enum { SM_CXSCREEN = 0, SM_CYSCREEN = 1, SM_CXVSCROLL = 2, SM_CYHSCROLL = 3, SM_CYVSCROLL = 20, SM_CXHSCROLL = 21 };

int GetSystemMetrics(int index)
{
    switch (index)
    {
        case SM_CXSCREEN: return screen_angle % 180 ? screen_height : screen_width;
        case SM_CYSCREEN: return screen_angle % 180 ? screen_width : screen_height;
        case SM_CXVSCROLL: case SM_CYHSCROLL: case SM_CYVSCROLL: case SM_CXHSCROLL: return scroll_bar_width;
    }
    return 0;
}

/* Kernel objects: named events, shared by name, and open sensors; a handle is an index plus one. */
static struct
{
    char name[64];
    int open, manual_reset, signaled, sensor;
} objects[32];

static void *new_handle(void)
{
    unsigned i;
    for (i = 0; i < sizeof objects / sizeof objects[0]; i++)
        if (!objects[i].open)
        {
            memset(&objects[i], 0, sizeof objects[i]);
            objects[i].open = 1;
            return (void *)(uintptr_t)(i + 1);
        }
    return NULL;
}

#define OBJECT(handle) objects[(uintptr_t)(handle) - 1]

void *CreateEvent(void *attributes, int manual_reset, int initial_state, const char *name)
{
    unsigned i;
    void *handle;
    if (name)
        for (i = 0; i < sizeof objects / sizeof objects[0]; i++)
            if (objects[i].open && !objects[i].sensor && strcmp(objects[i].name, name) == 0)
            {
                objects[i].open++;
                return (void *)(uintptr_t)(i + 1);
            }
    handle = new_handle();
    if (handle)
    {
        snprintf(OBJECT(handle).name, sizeof OBJECT(handle).name, "%s", name ? name : "");
        OBJECT(handle).manual_reset = manual_reset;
        OBJECT(handle).signaled = initial_state;
    }
    return handle;
}

enum { EVENT_PULSE = 1, EVENT_RESET = 2, EVENT_SET = 3 };

/* Nothing waits on an event here, so a pulse leaves it as it was. */
int EventModify(void *handle, unsigned func)
{
    if (func == EVENT_SET)
        OBJECT(handle).signaled = 1;
    else if (func == EVENT_RESET)
        OBJECT(handle).signaled = 0;
    return 1;
}

int CloseHandle(void *handle)
{
    OBJECT(handle).open--;
    return 1;
}

/* HTCSensorOpen(1) opens the tilt sensor; the driver has no other. */
void *HTCSensorOpen(int sensor)
{
    void *handle = sensor == 1 ? new_handle() : NULL;
    if (handle)
        OBJECT(handle).sensor = 1;
    return handle;
}

void *HTCSensorClose(void *handle)
{
    OBJECT(handle).open = 0;
    return NULL;
}

/* A phone path, with backslashes, as a path here. */
static void local_path(char *to, size_t size, const char *path)
{
    char *c;
    snprintf(to, size, "%s", path);
    for (c = to; *c; c++)
        if (*c == '\\')
            *c = '/';
}

typedef struct
{
    void *icon;
    void *icon_index;
    uint32_t attributes;
    char display_name[260];
    char type_name[80];
} SHFILEINFO;

#define SHGFI_DISPLAYNAME 0x200

/* With SHGFI_DISPLAYNAME: the file's name as the shell shows it, a shortcut's without ".lnk". */
uintptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, unsigned size, unsigned flags)
{
    char local[4096];
    const char *name;
    struct stat st;
    size_t length;
    local_path(local, sizeof local, path);
    if (stat(local, &st) != 0)
        return 0;
    if (flags & SHGFI_DISPLAYNAME)
    {
        name = strrchr(local, '/');
        name = name ? name + 1 : local;
        length = strlen(name);
        if (length > 4 && strcmp(name + length - 4, ".lnk") == 0)
            length -= 4;
        snprintf(info->display_name, sizeof info->display_name, "%.*s", (int)length, name);
    }
    return 1;
}

/* A shortcut file holds the target's length, '#' and the target. */
int SHCreateShortcut(const char *shortcut, const char *target)
{
    char local[4096];
    FILE *f;
    local_path(local, sizeof local, shortcut);
    f = fopen(local, "w");
    if (!f)
        return 0;
    fprintf(f, "%d#%s", (int)strlen(target), target);
    return fclose(f) == 0;
}

#define MAX_PATH 260
enum { CSIDL_STARTUP = 7, CSIDL_STARTMENU = 11 };

/* The phone's folders lie beside its data (BETTERSMS_DEVICE): \Windows\StartUp and
 * \Windows\Start Menu, made on first use as a new phone has them, the Start Menu with its
 * Contacts shortcut. */
int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
    const char *data = getenv("BETTERSMS_DEVICE"), *slash;
    char shortcut[MAX_PATH + 16];
    if (!data || (folder != CSIDL_STARTUP && folder != CSIDL_STARTMENU))
        return 0;
    slash = strrchr(data, '/');
    snprintf(path, MAX_PATH, "%.*sWindows", slash ? (int)(slash - data + 1) : 0, data);
    mkdir(path, 0777);
    snprintf(path + strlen(path), MAX_PATH - strlen(path), "/%s", folder == CSIDL_STARTUP ? "StartUp" : "Start Menu");
    if (mkdir(path, 0777) == 0 && folder == CSIDL_STARTMENU)
    {
        snprintf(shortcut, sizeof shortcut, "%s/contacts.lnk", path);
        SHCreateShortcut(shortcut, ":MSCONTACTS");
    }
    return 1;
}

/* The notification tray: the phone shows its own notifications (the managed half tells it with
 * stand_in_show_notification) and SHNotificationRemove takes them off. */
static struct
{
    unsigned char clsid[16];
    int id, shown;
} tray[16];

void stand_in_show_notification(const unsigned char *clsid, int id)
{
    unsigned i;
    for (i = 0; i < sizeof tray / sizeof tray[0]; i++)
        if (!tray[i].shown)
        {
            memcpy(tray[i].clsid, clsid, 16);
            tray[i].id = id;
            tray[i].shown = 1;
            return;
        }
}

#define E_FAIL 0x80004005

int SHNotificationRemove(const unsigned char *clsid, int id)
{
    unsigned i;
    for (i = 0; i < sizeof tray / sizeof tray[0]; i++)
        if (tray[i].shown && tray[i].id == id && memcmp(tray[i].clsid, clsid, 16) == 0)
        {
            tray[i].shown = 0;
            return 0;
        }
    return (int)E_FAIL;
}
