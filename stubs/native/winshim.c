/*
 * winshim.c - stands in for two Windows API functions when the project runs
 * on Mono under Linux, where Windows' own DLLs do not exist:
 *
 *   shell32.dll   SHGetFileInfo  (src/AcEdPublicDll/Win32.cs)
 *   advapi32.dll  LogonUser      (src/AcEdPublicDll/CWinFun.cs)
 *
 * Mono finds this code through its ordinary DllImport name probing: build.sh
 * puts the same shared object under the two names that Mono 6.8 tries for the
 * DllImport names used in the C# code, in the folder of the assembly that
 * declares the DllImport:
 *
 *   [DllImport("shell32.dll")]   -> libshell32.so        (".dll" is stripped, "lib" + ".so" added)
 *   [DllImport("advapi32.DLL")]  -> libadvapi32.DLL.so   (upper-case ".DLL" is not stripped)
 *
 * See README.md beside this file.
 *
 * SHGetFileInfo: returns, for an existing path, a new 16x16 (SHGFI_SMALLICON)
 * or 32x32 icon drawn from the path's kind (stat()): a yellow folder for a
 * directory, a white page with a coloured band for a file, the band's colour
 * taken from the file's extension. The icon handle is what Mono's
 * System.Drawing (libgdiplus) treats as an HICON: a GpBitmap made with
 * GdipCreateBitmapFromScan0, so Icon.FromHandle() accepts it. Like on Windows,
 * the caller owns the icon (it is never freed here). An empty path gives the
 * folder icon, as on Windows (the project's caller relies on that). A path
 * that does not exist gives 0 and hIcon = 0.
 *
 * LogonUser: succeeds only for an existing local user (getpwnam), giving the
 * user's uid as the token, which is what Mono's WindowsIdentity(IntPtr) takes
 * on Unix. The password is NOT checked: the only caller uses logon type 9
 * (LOGON32_LOGON_NEW_CREDENTIALS), for which Windows does not check it either
 * (those credentials only serve outgoing network access).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <pwd.h>
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* ---------- SHGetFileInfo ---------- */

#define SHGFI_SMALLICON          0x000001u
#define SHGFI_USEFILEATTRIBUTES  0x000010u
#define SHGFI_ICON               0x000100u
#define FILE_ATTRIBUTE_DIRECTORY 0x10u
#define FILE_ATTRIBUTE_NORMAL    0x80u

/* SHFILEINFO as Mono marshals the C# struct on Linux: CharSet.Auto means
 * 8-bit (UTF-8) characters there, so the ByValTStr fields are char arrays. */
typedef struct {
    void *hIcon;
    int iIcon;
    unsigned int dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO_MONO;

/* The subset of libgdiplus used here, looked up at run time. */
typedef int (*GdipCreateBitmapFromScan0_t)(int w, int h, int stride, int format,
                                           unsigned char *scan0, void **bitmap);
typedef int (*GdipBitmapSetPixel_t)(void *bitmap, int x, int y, unsigned int argb);
typedef struct {
    unsigned int GdiplusVersion;
    void *DebugEventCallback;
    int SuppressBackgroundThread;
    int SuppressExternalCodecs;
} GdiplusStartupInput;
typedef int (*GdiplusStartup_t)(uintptr_t *token, const GdiplusStartupInput *in, void *out);

#define PixelFormat32bppARGB 0x26200A
#define GdipOk 0
#define GdipNotInitialized 18

static GdipCreateBitmapFromScan0_t p_create;
static GdipBitmapSetPixel_t p_setpixel;
static GdiplusStartup_t p_startup;

static int load_gdiplus(void)
{
    if (p_create && p_setpixel)
        return 1;
    /* Same file as Mono's System.Drawing loads (dllmap gdiplus -> libgdiplus.so.0),
     * so this is the same, already running, instance of libgdiplus. */
    void *h = dlopen("libgdiplus.so.0", RTLD_LAZY);
    if (!h)
        h = dlopen("libgdiplus.so", RTLD_LAZY);
    if (!h)
        return 0;
    p_startup = (GdiplusStartup_t)dlsym(h, "GdiplusStartup");
    p_setpixel = (GdipBitmapSetPixel_t)dlsym(h, "GdipBitmapSetPixel");
    p_create = (GdipCreateBitmapFromScan0_t)dlsym(h, "GdipCreateBitmapFromScan0");
    return p_create && p_setpixel;
}

/* A 16x16 picture, one character a pixel:
 * '.' transparent, 'o' outline, 'f' fill, 'h' highlight, 'b' band (files). */
static const char *const FOLDER16[16] = {
    "................",
    "................",
    ".ooooo..........",
    "ohhhhho.........",
    "ohhhhhhooooooo..",
    "ofhhhhhhhhhhhho.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    "offfffffffffffo.",
    ".oooooooooooooo.",
    "................",
    "................",
};

static const char *const FILE16[16] = {
    "..ooooooooo.....",
    "..offfffffoo....",
    "..offfffffoho...",
    "..offfffffohho..",
    "..offfffffooooo.",
    "..offfffffffffo.",
    "..offfffffffffo.",
    "..offfffffffffo.",
    "..obbbbbbbbbbbo.",
    "..obbbbbbbbbbbo.",
    "..obbbbbbbbbbbo.",
    "..obbbbbbbbbbbo.",
    "..offfffffffffo.",
    "..offfffffffffo.",
    "..offfffffffffo.",
    "..ooooooooooooo.",
};

/* The extension of a file name (after its last '.'), or NULL when it has
 * none: no '.', a leading '.' only, or a '.' at the end. */
static const char *extension(const char *name)
{
    const char *dot = strrchr(name, '.');
    return dot && dot != name && dot[1] ? dot + 1 : NULL;
}

/* Band colour of a file icon from its extension (case-insensitive): a hue
 * from a hash of the extension; files without extension get grey. */
static unsigned int band_colour(const char *name)
{
    const char *ext = extension(name);
    if (!ext)
        return 0xFF909090u;
    unsigned int hsh = 2166136261u; /* FNV-1a */
    for (const char *p = ext; *p; p++) {
        hsh ^= (unsigned char)tolower((unsigned char)*p);
        hsh *= 16777619u;
    }
    /* hue in 0..359, saturated colour (HSV with S=0.8, V=0.85) */
    unsigned int hue = hsh % 360;
    double v = 0.85, s = 0.8, c = v * s;
    double frac = (hue % 60) / 60.0;
    double x = c * ((hue / 60) % 2 == 0 ? frac : 1.0 - frac);
    double r = 0, g = 0, b = 0;
    switch (hue / 60) {
    case 0: r = c; g = x; break;
    case 1: r = x; g = c; break;
    case 2: g = c; b = x; break;
    case 3: g = x; b = c; break;
    case 4: r = x; b = c; break;
    default: r = c; b = x; break;
    }
    double m = v - c;
    unsigned int R = (unsigned int)((r + m) * 255.0 + 0.5);
    unsigned int G = (unsigned int)((g + m) * 255.0 + 0.5);
    unsigned int B = (unsigned int)((b + m) * 255.0 + 0.5);
    return 0xFF000000u | (R << 16) | (G << 8) | B;
}

/* Makes the icon as a libgdiplus GpBitmap; NULL on failure. */
static void *make_icon(int is_dir, const char *name, int size)
{
    if (!load_gdiplus())
        return NULL;
    void *bmp = NULL;
    int st = p_create(size, size, 0, PixelFormat32bppARGB, NULL, &bmp);
    if (st == GdipNotInitialized && p_startup) {
        /* System.Drawing has not started GDI+ yet in this process: start it. */
        GdiplusStartupInput in = { 1, NULL, 0, 0 };
        uintptr_t token = 0;
        if (p_startup(&token, &in, NULL) == GdipOk)
            st = p_create(size, size, 0, PixelFormat32bppARGB, NULL, &bmp);
    }
    if (st != GdipOk || !bmp)
        return NULL;

    const char *const *pic = is_dir ? FOLDER16 : FILE16;
    unsigned int outline = is_dir ? 0xFF9A6A00u : 0xFF606060u;
    unsigned int fill = is_dir ? 0xFFF0C040u : 0xFFFFFFFFu;
    unsigned int highlight = is_dir ? 0xFFF8DC80u : 0xFFD8D8D8u;
    unsigned int band = is_dir ? fill : band_colour(name);
    int scale = size / 16;
    for (int y = 0; y < size; y++) {
        for (int x = 0; x < size; x++) {
            unsigned int argb;
            switch (pic[y / scale][x / scale]) {
            case 'o': argb = outline; break;
            case 'f': argb = fill; break;
            case 'h': argb = highlight; break;
            case 'b': argb = band; break;
            default: argb = 0x00000000u; break;
            }
            p_setpixel(bmp, x, y, argb);
        }
    }
    return bmp;
}

static void copy_str(char *dst, size_t cap, const char *src)
{
    size_t n = strlen(src);
    if (n >= cap)
        n = cap - 1;
    memcpy(dst, src, n);
    dst[n] = '\0';
}

/* Last path element, allowing '/' and '\' separators and trailing ones. */
static void base_name(const char *path, char *out, size_t cap)
{
    size_t end = strlen(path);
    while (end > 1 && (path[end - 1] == '/' || path[end - 1] == '\\'))
        end--;
    size_t start = end;
    while (start > 0 && path[start - 1] != '/' && path[start - 1] != '\\')
        start--;
    size_t n = end - start;
    if (n >= cap)
        n = cap - 1;
    memcpy(out, path + start, n);
    out[n] = '\0';
}

EXPORT void *SHGetFileInfo(const char *pszPath, unsigned int dwFileAttributes,
                           void *psfi, unsigned int cbFileInfo, unsigned int uFlags)
{
    SHFILEINFO_MONO *info = (SHFILEINFO_MONO *)psfi;
    int full = cbFileInfo >= sizeof(SHFILEINFO_MONO);
    if (!info || cbFileInfo < offsetof(SHFILEINFO_MONO, szDisplayName))
        return NULL;
    info->hIcon = NULL;
    info->iIcon = 0;
    info->dwAttributes = 0;
    if (full) {
        info->szDisplayName[0] = '\0';
        info->szTypeName[0] = '\0';
    }

    const char *path = pszPath ? pszPath : "";
    int is_dir;
    if (uFlags & SHGFI_USEFILEATTRIBUTES) {
        /* Windows: the path need not exist, the given attributes decide. */
        is_dir = (dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) != 0;
    } else if (path[0] == '\0') {
        /* Windows gives the folder icon for an empty path. */
        is_dir = 1;
    } else {
        struct stat st;
        int found = stat(path, &st) == 0;
        if (!found && strchr(path, '\\')) {
            /* a Windows-style path: try it with '/' */
            char *p = strdup(path);
            if (p) {
                for (char *c = p; *c; c++)
                    if (*c == '\\')
                        *c = '/';
                found = stat(p, &st) == 0;
                free(p);
            }
        }
        if (!found)
            return NULL;
        is_dir = S_ISDIR(st.st_mode);
    }

    char name[260];
    base_name(path, name, sizeof name);

    info->iIcon = is_dir ? 1 : 0;
    info->dwAttributes = is_dir ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
    if (full) {
        copy_str(info->szDisplayName, sizeof info->szDisplayName, name);
        if (is_dir) {
            copy_str(info->szTypeName, sizeof info->szTypeName, "File folder");
        } else {
            const char *ext = extension(name);
            if (ext) {
                char t[80];
                size_t n = 0;
                for (const char *c = ext; *c && n < sizeof t - 6; c++)
                    t[n++] = (char)toupper((unsigned char)*c);
                memcpy(t + n, " File", 6);
                copy_str(info->szTypeName, sizeof info->szTypeName, t);
            } else {
                copy_str(info->szTypeName, sizeof info->szTypeName, "File");
            }
        }
    }

    if (uFlags & SHGFI_ICON) {
        info->hIcon = make_icon(is_dir, name, (uFlags & SHGFI_SMALLICON) ? 16 : 32);
        if (!info->hIcon)
            return NULL;
    }
    return (void *)1;
}

/* ---------- LogonUser ---------- */

EXPORT int LogonUser(const char *lpszUsername, const char *lpszDomain, const char *lpszPassword,
                     int dwLogonType, int dwLogonProvider, intptr_t *phToken)
{
    (void)lpszDomain; (void)lpszPassword; (void)dwLogonType; (void)dwLogonProvider;
    if (!lpszUsername || !phToken) {
        errno = EINVAL;
        return 0;
    }
    /* "DOMAIN\user" and "user@domain" name the local user "user". */
    char user[256];
    const char *u = strrchr(lpszUsername, '\\');
    u = u ? u + 1 : lpszUsername;
    copy_str(user, sizeof user, u);
    char *at = strchr(user, '@');
    if (at)
        *at = '\0';
    if (user[0] == '\0') {
        errno = EINVAL;
        return 0;
    }

    struct passwd pw, *res = NULL;
    char buf[4096];
    if (getpwnam_r(user, &pw, buf, sizeof buf, &res) != 0 || !res) {
        errno = EACCES; /* unknown user: logon refused */
        return 0;
    }
    *phToken = (intptr_t)res->pw_uid;
    return 1;
}
