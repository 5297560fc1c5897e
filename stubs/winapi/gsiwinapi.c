/* Stand-in for the Windows API functions GSI calls (kernel32, user32, wevtapi), used under Mono on Linux. */

#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define TRUE 1
#define FALSE 0

/* Windows error code EvtExportLog reports for an unknown channel. */
#define ERROR_EVT_CHANNEL_NOT_FOUND 15007

/* Mono's default local event-log store (MONO_EVENTLOG_TYPE=local). */
#define MONO_EVENTLOG_DEFAULT_STORE "/var/lib/mono/eventlog"

typedef int BOOL;

/* Language of the current locale, looked up the way setlocale does: LC_ALL, LC_CTYPE, LANG. */
static const char *LocaleName(void)
{
    const char *names[] = { "LC_ALL", "LC_CTYPE", "LANG" };
    for (size_t i = 0; i < sizeof(names) / sizeof(names[0]); i++)
    {
        const char *value = getenv(names[i]);
        if (value != NULL && value[0] != '\0')
        {
            return value;
        }
    }
    return "C";
}

/* Windows gives Cyrillic system locales the code pages 866 (OEM) and 1251 (ANSI). */
static int IsCyrillicLocale(void)
{
    const char *cyrillic[] = { "ru", "uk", "be", "bg" };
    const char *locale = LocaleName();
    for (size_t i = 0; i < sizeof(cyrillic) / sizeof(cyrillic[0]); i++)
    {
        size_t len = strlen(cyrillic[i]);
        if (strncmp(locale, cyrillic[i], len) == 0 && !isalpha((unsigned char)locale[len]))
        {
            return TRUE;
        }
    }
    return FALSE;
}

unsigned int GetOEMCP(void)
{
    return IsCyrillicLocale() ? 866 : 437;
}

unsigned int GetACP(void)
{
    return IsCyrillicLocale() ? 1251 : 1252;
}

/* There is no WOW64 file-system redirection here: nothing to switch off or back on. */
BOOL Wow64DisableWow64FsRedirection(void **oldValue)
{
    *oldValue = NULL;
    return TRUE;
}

BOOL Wow64RevertWow64FsRedirection(void *oldValue)
{
    (void)oldValue;
    return TRUE;
}

BOOL ReleaseCapture(void)
{
    return TRUE;
}

/* The form-drag message has no window manager behind it under Xvfb; nothing handles it. */
intptr_t SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    (void)hWnd;
    (void)msg;
    (void)wParam;
    (void)lParam;
    return 0;
}

/*
 * GetWindowDC and ReleaseDC: under Mono's X11 Windows Forms a control's Handle is the X id of its
 * client window, a child of the X window that holds the whole control with its non-client border.
 * libgdiplus's GdipCreateFromHDC takes the "HDC" to be a GpGraphics whose X display and drawable it
 * draws on. So the device context handed out is a GpGraphics made for that whole (parent) window on
 * a display connection of our own (opened once). libX11 and libgdiplus are loaded on first use so the
 * library needs neither at link time. Without a display, GetWindowDC returns NULL.
 */
typedef void *(*XOpenDisplayFunc)(const char *name);
typedef int (*XFlushFunc)(void *display);
typedef int (*XQueryTreeFunc)(void *display, unsigned long window, unsigned long *root,
                              unsigned long *parent, unsigned long **children, unsigned int *count);
typedef int (*XFreeFunc)(void *data);
typedef int (*GdipCreateFromXDrawableFunc)(unsigned long drawable, void *display, void **graphics);
typedef int (*GdipDeleteGraphicsFunc)(void *graphics);

static void *_display;
static XFlushFunc _xFlush;
static XQueryTreeFunc _xQueryTree;
static XFreeFunc _xFree;
static GdipCreateFromXDrawableFunc _gdipCreateFromXDrawable;
static GdipDeleteGraphicsFunc _gdipDeleteGraphics;

static int OpenDisplay(void)
{
    if (_display != NULL)
    {
        return TRUE;
    }

    void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
    if (x11 == NULL || gdiplus == NULL)
    {
        return FALSE;
    }

    XOpenDisplayFunc xOpenDisplay = (XOpenDisplayFunc)dlsym(x11, "XOpenDisplay");
    _xFlush = (XFlushFunc)dlsym(x11, "XFlush");
    _xQueryTree = (XQueryTreeFunc)dlsym(x11, "XQueryTree");
    _xFree = (XFreeFunc)dlsym(x11, "XFree");
    _gdipCreateFromXDrawable = (GdipCreateFromXDrawableFunc)dlsym(gdiplus, "GdipCreateFromXDrawable_linux");
    _gdipDeleteGraphics = (GdipDeleteGraphicsFunc)dlsym(gdiplus, "GdipDeleteGraphics");
    if (xOpenDisplay == NULL || _xFlush == NULL || _xQueryTree == NULL || _xFree == NULL
        || _gdipCreateFromXDrawable == NULL || _gdipDeleteGraphics == NULL)
    {
        return FALSE;
    }

    _display = xOpenDisplay(NULL);
    return _display != NULL;
}

void *GetWindowDC(void *hWnd)
{
    unsigned long root;
    unsigned long parent;
    unsigned long *children = NULL;
    unsigned int count;
    void *graphics = NULL;
    if (!OpenDisplay() || !_xQueryTree(_display, (unsigned long)(uintptr_t)hWnd, &root, &parent, &children, &count))
    {
        return NULL;
    }
    if (children != NULL)
    {
        _xFree(children);
    }
    if (_gdipCreateFromXDrawable(parent, _display, &graphics) != 0)
    {
        return NULL;
    }
    return graphics;
}

int ReleaseDC(void *hWnd, void *hDC)
{
    (void)hWnd;
    if (hDC == NULL)
    {
        return 0;
    }

    _gdipDeleteGraphics(hDC);
    _xFlush(_display);
    return 1;
}

/* Converts a NUL-terminated UTF-16 string (2-byte units, as CharSet.Unicode passes it) to UTF-8. */
static char *Utf16ToUtf8(const uint16_t *text)
{
    size_t length = 0;
    while (text[length] != 0)
    {
        length++;
    }

    char *result = malloc(length * 3 + 1);
    if (result == NULL)
    {
        return NULL;
    }

    char *out = result;
    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c <= 0xDBFF && text[i + 1] >= 0xDC00 && text[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[i + 1] - 0xDC00);
            i++;
        }

        if (c < 0x80)
        {
            *out++ = (char)c;
        }
        else if (c < 0x800)
        {
            *out++ = (char)(0xC0 | (c >> 6));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *out++ = (char)(0xE0 | (c >> 12));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *out++ = (char)(0xF0 | (c >> 18));
            *out++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *out = '\0';
    return result;
}

/*
 * The store folder, read from MONO_EVENTLOG_TYPE as Mono does: "local" selects the file store
 * (case-insensitive prefix), and a value longer than "local:" names the folder after that prefix.
 * NULL when the variable does not select the file store.
 */
static const char *EventLogStore(void)
{
    const char *type = getenv("MONO_EVENTLOG_TYPE");
    if (type == NULL || strncasecmp(type, "local", 5) != 0)
    {
        return NULL;
    }
    return strlen(type) > 6 ? type + 6 : MONO_EVENTLOG_DEFAULT_STORE;
}

/* Finds the log's folder in the store, matching its name case-insensitively as Mono does. */
static char *FindLogFolder(const char *store, const char *logName)
{
    DIR *dir = opendir(store);
    if (dir == NULL)
    {
        return NULL;
    }

    char *found = NULL;
    struct dirent *entry;
    while (found == NULL && (entry = readdir(dir)) != NULL)
    {
        if (strcasecmp(entry->d_name, logName) != 0)
        {
            continue;
        }

        size_t size = strlen(store) + strlen(entry->d_name) + 2;
        char *path = malloc(size);
        struct stat info;
        snprintf(path, size, "%s/%s", store, entry->d_name);
        if (stat(path, &info) == 0 && S_ISDIR(info.st_mode))
        {
            found = path;
        }
        else
        {
            free(path);
        }
    }
    closedir(dir);
    return found;
}

static int CompareIndexes(const void *left, const void *right)
{
    unsigned long a = *(const unsigned long *)left;
    unsigned long b = *(const unsigned long *)right;
    return (a > b) - (a < b);
}

/* Entry numbers N of the folder's N.log files, in ascending order. */
static unsigned long *ReadEntryIndexes(const char *logFolder, size_t *count)
{
    DIR *dir = opendir(logFolder);
    if (dir == NULL)
    {
        return NULL;
    }

    size_t capacity = 64;
    unsigned long *indexes = malloc(capacity * sizeof(unsigned long));
    *count = 0;
    struct dirent *entry;
    while ((entry = readdir(dir)) != NULL)
    {
        const char *name = entry->d_name;
        size_t digits = strspn(name, "0123456789");
        if (digits == 0 || strcmp(name + digits, ".log") != 0)
        {
            continue;
        }

        if (*count == capacity)
        {
            capacity *= 2;
            indexes = realloc(indexes, capacity * sizeof(unsigned long));
        }
        indexes[(*count)++] = strtoul(name, NULL, 10);
    }
    closedir(dir);

    qsort(indexes, *count, sizeof(unsigned long), CompareIndexes);
    return indexes;
}

/*
 * Copies one entry file to the export. Mono ends each replacement string in the entry with a NUL;
 * those become line breaks so the export stays plain text.
 */
static int CopyEntry(FILE *target, const char *logFolder, const char *logName, unsigned long index)
{
    char path[4096];
    snprintf(path, sizeof(path), "%s/%lu.log", logFolder, index);
    FILE *source = fopen(path, "rb");
    if (source == NULL)
    {
        return FALSE;
    }

    fprintf(target, "----- %s %lu.log -----\n", logName, index);
    int c;
    int last = '\n';
    while ((c = fgetc(source)) != EOF)
    {
        last = c == '\0' ? '\n' : c;
        fputc(last, target);
    }
    if (last != '\n')
    {
        fputc('\n', target);
    }
    fclose(source);
    return TRUE;
}

/*
 * Writes every entry of the named log in Mono's local event-log store to targetFilePath as plain
 * text, one block per entry in the order of the entry numbers. The caller asks for all events of
 * a channel (query "*", flags EvtExportLogChannelPath), so query and flags are not read.
 */
BOOL EvtExportLog(void *session, const uint16_t *path, const uint16_t *query,
                  const uint16_t *targetFilePath, int flags)
{
    (void)session;
    (void)query;
    (void)flags;

    char *logName = Utf16ToUtf8(path);
    char *targetPath = Utf16ToUtf8(targetFilePath);
    const char *store = EventLogStore();
    char *logFolder = store != NULL ? FindLogFolder(store, logName) : NULL;
    BOOL result = FALSE;
    int error = ERROR_EVT_CHANNEL_NOT_FOUND;

    if (logFolder != NULL)
    {
        size_t count = 0;
        unsigned long *indexes = ReadEntryIndexes(logFolder, &count);
        FILE *target = indexes != NULL ? fopen(targetPath, "wb") : NULL;
        if (target != NULL)
        {
            result = TRUE;
            for (size_t i = 0; i < count && result; i++)
            {
                result = CopyEntry(target, logFolder, logName, indexes[i]);
            }
            if (fclose(target) != 0)
            {
                result = FALSE;
            }
        }
        error = errno;
        free(indexes);
        free(logFolder);
    }

    free(logName);
    free(targetPath);
    /* Mono's Marshal.GetLastWin32Error reads errno after a SetLastError=true call. */
    if (!result)
    {
        errno = error;
    }
    return result;
}
