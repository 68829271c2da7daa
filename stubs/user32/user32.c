// Stand-in for the three Windows user32.dll calls of ModuleController, over X11 (libX11, libXRes loaded at run time).
#include <dlfcn.h>

typedef struct { unsigned long client; unsigned int mask; } IdSpec;
typedef struct { IdSpec spec; long length; void *value; } IdValue;

static void *dpy;
static void *(*openDisplay)(const char *);
static int (*getInputFocus)(void *, unsigned long *, int *);
static unsigned long (*rootWindow)(void *);
static int (*queryPointer)(void *, unsigned long, unsigned long *, unsigned long *, int *, int *, int *, int *, unsigned int *);
static int (*queryTree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *);
static int (*xFree)(void *);
static int (*queryClientIds)(void *, long, IdSpec *, long *, IdValue **);
static int (*clientPid)(IdValue *);
static void (*idsDestroy)(long, IdValue *);
static void *(*setErrorHandler)(void *);

// A window can vanish between two calls (a closed menu); its BadWindow error must not end the program.
static int ignoreError(void *d, void *e)
{
    return 0;
}

static void *display(void)
{
    if (!openDisplay)
    {
        void *x = dlopen("libX11.so.6", RTLD_NOW), *r = dlopen("libXRes.so.1", RTLD_NOW);
        if (!x) return 0;
        openDisplay = dlsym(x, "XOpenDisplay");
        getInputFocus = dlsym(x, "XGetInputFocus");
        rootWindow = dlsym(x, "XDefaultRootWindow");
        queryPointer = dlsym(x, "XQueryPointer");
        queryTree = dlsym(x, "XQueryTree");
        xFree = dlsym(x, "XFree");
        setErrorHandler = dlsym(x, "XSetErrorHandler");
        if (r)
        {
            queryClientIds = dlsym(r, "XResQueryClientIds");
            clientPid = dlsym(r, "XResGetClientPid");
            idsDestroy = dlsym(r, "XResClientIdsDestroy");
        }
        dpy = openDisplay(0);
    }
    return dpy;
}

// The window that has the X input focus, or with focus PointerRoot (no window manager) the window under the pointer;
// either way one level below the top (the form's own window under Mono, whose top-level X window holds it).
void *GetForegroundWindow(void)
{
    unsigned long w = 0, root, c = 0, *kids = 0;
    int i;
    unsigned int m;
    void *old;
    if (!display()) return 0;
    old = setErrorHandler(ignoreError);
    getInputFocus(dpy, &w, &i);
    if (w == 1 && queryPointer(dpy, rootWindow(dpy), &root, &w, &i, &i, &i, &i, &m) && w)
        queryPointer(dpy, w, &root, &c, &i, &i, &i, &i, &m);
    else if (w > 1 && queryTree(dpy, w, &root, &root, &kids, &m) && kids)
    {
        c = kids[0];
        xFree(kids);
    }
    setErrorHandler(old);
    if (c) w = c;
    return (void *)(w > 1 ? w : 0);
}

// The process of the X client that created the window (the X server knows it for local clients); 0 when unknown.
// Returns that process's main thread id, which on Linux equals its pid.
int GetWindowThreadProcessId(void *hwnd, unsigned int *pid)
{
    IdSpec spec = { (unsigned long)hwnd, 2 };
    IdValue *ids = 0;
    long n = 0;
    int p = 0;
    if ((unsigned long)hwnd > 1 && display() && queryClientIds)
    {
        void *old = setErrorHandler(ignoreError);
        if (!queryClientIds(dpy, 1, &spec, &n, &ids))
        {
            for (long i = 0; i < n && p <= 0; i++) p = clientPid(&ids[i]);
            idsDestroy(n, ids);
        }
        setErrorHandler(old);
    }
    if (p < 0) p = 0;
    if (pid) *pid = p;
    return p;
}

// Redraw locking is not needed here: nothing is locked, and the call succeeds.
int LockWindowUpdate(int hwnd)
{
    return 1;
}
