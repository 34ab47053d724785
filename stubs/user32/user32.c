/* Stands in for Windows' user32.dll: the user32 functions MacroWorks calls, done on the X server ($DISPLAY) with Xlib and XTest. */
#include <X11/Xlibint.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#include <X11/extensions/XResproto.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

typedef int WINBOOL;
typedef uint8_t BYTE;
typedef uint16_t WORD;
typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef uint32_t UINT;
typedef int32_t LONG;
typedef uintptr_t ULONG_PTR;
typedef intptr_t LPARAM;
typedef void *HWND;
typedef WINBOOL (*WNDENUMPROC)(HWND, LPARAM);

typedef struct
{
	LONG dx;
	LONG dy;
	DWORD mouseData;
	DWORD dwFlags;
	DWORD time;
	ULONG_PTR dwExtraInfo;
} MOUSEINPUT;

typedef struct
{
	WORD wVk;
	WORD wScan;
	DWORD dwFlags;
	DWORD time;
	ULONG_PTR dwExtraInfo;
} KEYBDINPUT;

typedef struct
{
	DWORD type;
	union
	{
		MOUSEINPUT mi;
		KEYBDINPUT ki;
	} u;
} INPUT;

#define INPUT_KEYBOARD 1
#define KEYEVENTF_EXTENDEDKEY 0x0001
#define KEYEVENTF_KEYUP 0x0002
#define KEYEVENTF_UNICODE 0x0004
#define KEYEVENTF_SCANCODE 0x0008

#define FIRST_MESSAGE_ID 0xC000
#define MESSAGE_ID_COUNT 0x4000

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;
static XErrorHandler previous_handler;

static KeySym *keymap;
static int keymap_min;
static int keymap_max;
static int keymap_width;
static KeyCode spare[256];
static int spare_used[256];
static int spare_count;
static int spare_next;
static int spares_found;
static WCHAR pending_high_surrogate[2];

static WCHAR *message_names[MESSAGE_ID_COUNT];
static int message_count;

/* Set-1 make codes without the E0 prefix -> evdev keycodes (0x01..0x58 are the scan code + 8, except SysRq). */
static const BYTE plain_keycodes[256] =
{
	[0x54] = 107, [0x59] = 125, [0x5C] = 103,
	[0x64] = 191, [0x65] = 192, [0x66] = 193, [0x67] = 194, [0x68] = 195, [0x69] = 196,
	[0x6A] = 197, [0x6B] = 198, [0x6C] = 199, [0x6D] = 200, [0x6E] = 201, [0x76] = 202,
	[0x70] = 101, [0x73] = 97, [0x77] = 99, [0x78] = 98, [0x79] = 100, [0x7B] = 102,
	[0x7D] = 132, [0x7E] = 129, [0xF1] = 131, [0xF2] = 130
};

/* Set-1 make codes with the E0 prefix (MacroWorks: code | 0x80) -> evdev keycodes. */
static const BYTE extended_keycodes[128] =
{
	[0x1C] = 104, [0x1D] = 105, [0x35] = 106, [0x36] = 62, [0x37] = 107, [0x38] = 108, [0x45] = 127,
	[0x47] = 110, [0x48] = 111, [0x49] = 112, [0x4B] = 113, [0x4D] = 114, [0x4F] = 115,
	[0x50] = 116, [0x51] = 117, [0x52] = 118, [0x53] = 119, [0x54] = 107,
	[0x5B] = 133, [0x5C] = 134, [0x5D] = 135, [0x5E] = 124, [0x5F] = 150, [0x63] = 151,
	[0x10] = 173, [0x19] = 171, [0x20] = 121, [0x21] = 148, [0x22] = 172, [0x24] = 174,
	[0x2E] = 122, [0x30] = 123, [0x32] = 180, [0x65] = 225, [0x66] = 164, [0x67] = 181,
	[0x68] = 136, [0x69] = 167, [0x6A] = 166, [0x6B] = 165, [0x6C] = 163, [0x6D] = 234
};

static int own_error(Display *display, XErrorEvent *error)
{
	if (display == dpy)
	{
		return 0;
	}
	return previous_handler != NULL ? previous_handler(display, error) : 0;
}

/* Locks the library and opens the display; NULL when there is no X server. */
static Display *enter(void)
{
	pthread_mutex_lock(&lock);
	if (dpy == NULL)
	{
		dpy = XOpenDisplay(NULL);
	}
	if (dpy == NULL)
	{
		pthread_mutex_unlock(&lock);
		return NULL;
	}
	previous_handler = XSetErrorHandler(own_error);
	return dpy;
}

static void leave(void)
{
	XSync(dpy, False);
	XSetErrorHandler(previous_handler);
	pthread_mutex_unlock(&lock);
}

static Atom atom(const char *name)
{
	return XInternAtom(dpy, name, False);
}

static Window root(void)
{
	return DefaultRootWindow(dpy);
}

static unsigned char *get_property(Window w, Atom property, Atom type, int format, Atom *actual_type, unsigned long *count)
{
	Atom type_return;
	int format_return;
	unsigned long after;
	unsigned char *data = NULL;

	if (w == None || XGetWindowProperty(dpy, w, property, 0, 0x100000, False, type, &type_return, &format_return, count, &after, &data) != Success || data == NULL)
	{
		return NULL;
	}
	if ((type != AnyPropertyType && type_return != type) || format_return != format)
	{
		XFree(data);
		return NULL;
	}
	if (actual_type != NULL)
	{
		*actual_type = type_return;
	}
	return data;
}

static long get_cardinal(Window w, const char *property, Atom type, long missing)
{
	unsigned long count;
	long value = missing;
	long *data = (long *)get_property(w, atom(property), type, 32, NULL, &count);

	if (data != NULL)
	{
		if (count > 0)
		{
			value = data[0];
		}
		XFree(data);
	}
	return value;
}

static int has_atom(Window w, const char *property, const char *name)
{
	unsigned long count, i;
	int found = 0;
	Atom wanted = atom(name);
	long *data = (long *)get_property(w, atom(property), XA_ATOM, 32, NULL, &count);

	if (data != NULL)
	{
		for (i = 0; i < count; i++)
		{
			found |= (Atom)data[i] == wanted;
		}
		XFree(data);
	}
	return found;
}

/* The process id of the X client that created w, from the X-Resource extension (for windows without _NET_WM_PID). */
static DWORD client_pid(Window w)
{
	int opcode, event, error;
	unsigned long i, size;
	xXResQueryClientIdsReq *request;
	xXResQueryClientIdsReply reply;
	xXResClientIdSpec spec;
	CARD32 *ids;
	DWORD pid = 0;

	if (w == None || !XQueryExtension(dpy, "X-Resource", &opcode, &event, &error))
	{
		return 0;
	}
	LockDisplay(dpy);
	GetReq(XResQueryClientIds, request);
	request->reqType = opcode;
	request->XResReqType = X_XResQueryClientIds;
	request->numSpecs = 1;
	request->length += sz_xXResClientIdSpec >> 2;
	spec.client = w;
	spec.mask = X_XResLocalClientPIDMask;
	Data(dpy, (char *)&spec, sz_xXResClientIdSpec);
	if (_XReply(dpy, (xReply *)&reply, 0, xFalse))
	{
		size = reply.length;
		ids = malloc(size * 4 + 4);
		if (ids == NULL)
		{
			_XEatDataWords(dpy, size);
		}
		else
		{
			_XRead(dpy, (char *)ids, size * 4);
			for (i = 0; reply.numIds > 0 && i + 3 <= size; i += 3 + ids[i + 2] / 4, reply.numIds--)
			{
				if ((ids[i + 1] & X_XResLocalClientPIDMask) && ids[i + 2] >= 4 && i + 4 <= size)
				{
					pid = ids[i + 3];
				}
			}
			free(ids);
		}
	}
	UnlockDisplay(dpy);
	SyncHandle();
	return pid;
}

static int wm_running(void)
{
	char name[32];

	snprintf(name, sizeof name, "WM_S%d", DefaultScreen(dpy));
	return XGetSelectionOwner(dpy, atom(name)) != None;
}

static long wm_state(Window w)
{
	return get_cardinal(w, "WM_STATE", atom("WM_STATE"), WithdrawnState);
}

static int has_wm_state(Window w)
{
	return get_cardinal(w, "WM_STATE", atom("WM_STATE"), -1) != -1;
}

/* The application window (with WM_STATE) inside a window manager's frame. */
static Window client_below(Window w)
{
	Window root_return, parent, *children = NULL, found = None;
	unsigned int count, i;

	if (has_wm_state(w))
	{
		return w;
	}
	if (!XQueryTree(dpy, w, &root_return, &parent, &children, &count))
	{
		return None;
	}
	for (i = 0; i < count && found == None; i++)
	{
		found = client_below(children[i]);
	}
	if (children != NULL)
	{
		XFree(children);
	}
	return found;
}

/* The top-level application window that holds w. */
static Window top_level(Window w)
{
	Window root_return, parent, *children, top = None, client;
	unsigned int count;

	while (w != None && w != root())
	{
		if (has_wm_state(w))
		{
			return w;
		}
		if (!XQueryTree(dpy, w, &root_return, &parent, &children, &count))
		{
			return None;
		}
		if (children != NULL)
		{
			XFree(children);
		}
		top = w;
		w = parent;
	}
	if (top == None || !wm_running())
	{
		return top;
	}
	client = client_below(top);
	return client != None ? client : top;
}

static int is_visible(Window w)
{
	XWindowAttributes attributes;

	if (!XGetWindowAttributes(dpy, w, &attributes))
	{
		return 0;
	}
	return attributes.map_state != IsUnmapped || wm_state(w) == IconicState;
}

static int utf8_to_utf16(const unsigned char *s, unsigned long length, WCHAR *out, int max)
{
	unsigned long i = 0;
	int n = 0, extra, k;
	uint32_t c;

	while (i < length && s[i] != 0)
	{
		c = s[i++];
		extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (c >= 0x80 && c < 0xC0)
		{
			c = 0xFFFD;
		}
		else if (extra > 0)
		{
			c &= 0x3F >> extra;
			for (k = 0; k < extra; k++)
			{
				if (i >= length || (s[i] & 0xC0) != 0x80)
				{
					c = 0xFFFD;
					break;
				}
				c = (c << 6) | (s[i++] & 0x3F);
			}
		}
		if (c >= 0x10000 && c <= 0x10FFFF)
		{
			if (n < max)
			{
				out[n] = 0xD800 + ((c - 0x10000) >> 10);
			}
			if (n + 1 < max)
			{
				out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF);
			}
			n += 2;
		}
		else
		{
			if (n < max)
			{
				out[n] = c > 0xFFFF ? 0xFFFD : c;
			}
			n++;
		}
	}
	return n;
}

/* The window title (_NET_WM_NAME, else WM_NAME) as UTF-16 into out (at most max units); returns its length. */
static int window_title(Window w, WCHAR *out, int max)
{
	unsigned long count, i;
	unsigned char *data;
	Atom type;
	XTextProperty text;
	char **list;
	int n = 0, list_count;

	data = get_property(w, atom("_NET_WM_NAME"), atom("UTF8_STRING"), 8, NULL, &count);
	if (data != NULL)
	{
		n = utf8_to_utf16(data, count, out, max);
		XFree(data);
		return n;
	}
	data = get_property(w, XA_WM_NAME, AnyPropertyType, 8, &type, &count);
	if (data == NULL)
	{
		return 0;
	}
	if (type == XA_STRING)
	{
		for (i = 0; i < count && data[i] != 0; i++, n++)
		{
			if (n < max)
			{
				out[n] = data[i];
			}
		}
	}
	else if (type == atom("UTF8_STRING"))
	{
		n = utf8_to_utf16(data, count, out, max);
	}
	else
	{
		text.value = data;
		text.encoding = type;
		text.format = 8;
		text.nitems = count;
		if (Xutf8TextPropertyToTextList(dpy, &text, &list, &list_count) >= Success && list_count > 0)
		{
			n = utf8_to_utf16((unsigned char *)list[0], strlen(list[0]), out, max);
			XFreeStringList(list);
		}
	}
	XFree(data);
	return n;
}

static KeySym char_keysym(uint32_t c)
{
	switch (c)
	{
		case 0x08:
			return XK_BackSpace;
		case 0x09:
			return XK_Tab;
		case 0x0A:
		case 0x0D:
			return XK_Return;
		case 0x1B:
			return XK_Escape;
		case 0x7F:
			return XK_Delete;
	}
	if (c < 0x20 || (c > 0x7E && c < 0xA0))
	{
		return NoSymbol;
	}
	return c < 0x100 ? c : 0x01000000 | c;
}

static void load_keymap(void)
{
	int kc, col, empty;

	XDisplayKeycodes(dpy, &keymap_min, &keymap_max);
	keymap = XGetKeyboardMapping(dpy, keymap_min, keymap_max - keymap_min + 1, &keymap_width);
	if (spares_found || keymap == NULL)
	{
		return;
	}
	for (kc = keymap_min; kc <= keymap_max; kc++)
	{
		empty = 1;
		for (col = 0; col < keymap_width; col++)
		{
			empty &= keymap[(kc - keymap_min) * keymap_width + col] == NoSymbol;
		}
		if (empty)
		{
			spare[spare_count++] = kc;
		}
	}
	spares_found = 1;
}

/* A keycode that gives ks: one of the keyboard's without modifiers, or with Shift when shifted is given (*shifted set to 1),
   else a spare keycode mapped to ks. */
static KeyCode keysym_keycode(KeySym ks, int *shifted)
{
	KeySym syms[2] = { ks, ks };
	KeyCode kc;
	int i, col;

	if (ks == NoSymbol || keymap == NULL)
	{
		return 0;
	}
	for (col = 0; col < (shifted != NULL && keymap_width > 1 ? 2 : 1); col++)
	{
		for (i = keymap_min; i <= keymap_max; i++)
		{
			if (keymap[(i - keymap_min) * keymap_width + col] == ks)
			{
				if (shifted != NULL)
				{
					*shifted = col;
				}
				return i;
			}
		}
	}
	if (spare_count == 0)
	{
		return 0;
	}
	kc = spare[spare_next];
	spare_used[spare_next] = 1;
	spare_next = (spare_next + 1) % spare_count;
	XChangeKeyboardMapping(dpy, kc, 2, syms, 1);
	XSync(dpy, False);
	for (col = 0; col < keymap_width; col++)
	{
		keymap[(kc - keymap_min) * keymap_width + col] = col < 2 ? ks : NoSymbol;
	}
	return kc;
}

static KeyCode scan_keycode(int scan, int extended)
{
	if ((scan & 0xFF00) == 0xE000)
	{
		extended = 1;
	}
	scan &= 0xFF;
	if (extended)
	{
		return scan < 0x80 ? extended_keycodes[scan] : 0;
	}
	if (scan >= 0x01 && scan <= 0x58 && scan != 0x54)
	{
		return scan + 8;
	}
	return plain_keycodes[scan];
}

/* Returns 1 when the event is taken: *kc is the key to press or release, or 0 for the first half of a surrogate pair. */
static int unicode_keycode(WCHAR unit, int up, KeyCode *kc, int *shifted)
{
	uint32_t c = unit;

	*kc = 0;
	*shifted = 0;
	if (unit >= 0xD800 && unit < 0xDC00)
	{
		pending_high_surrogate[up] = unit;
		return 1;
	}
	if (unit >= 0xDC00 && unit < 0xE000)
	{
		if (pending_high_surrogate[up] == 0)
		{
			return 0;
		}
		c = 0x10000 + ((uint32_t)(pending_high_surrogate[up] - 0xD800) << 10) + (unit - 0xDC00);
		pending_high_surrogate[up] = 0;
	}
	*kc = keysym_keycode(char_keysym(c), shifted);
	return *kc != 0;
}

static UINT register_message(const WCHAR *name)
{
	int i, k, length = 0;
	UINT id = 0;

	if (name == NULL || name[0] == 0)
	{
		return 0;
	}
	while (name[length] != 0)
	{
		length++;
	}
	pthread_mutex_lock(&lock);
	for (i = 0; i < message_count && id == 0; i++)
	{
		for (k = 0; k <= length; k++)
		{
			WCHAR a = message_names[i][k], b = name[k];
			if ((a >= 'a' && a <= 'z' ? a - 32 : a) != (b >= 'a' && b <= 'z' ? b - 32 : b))
			{
				break;
			}
		}
		if (k > length)
		{
			id = FIRST_MESSAGE_ID + i;
		}
	}
	if (id == 0 && message_count < MESSAGE_ID_COUNT)
	{
		message_names[message_count] = malloc((length + 1) * sizeof(WCHAR));
		if (message_names[message_count] != NULL)
		{
			memcpy(message_names[message_count], name, (length + 1) * sizeof(WCHAR));
			id = FIRST_MESSAGE_ID + message_count++;
		}
	}
	pthread_mutex_unlock(&lock);
	return id;
}

EXPORT UINT RegisterWindowMessageA(const char *name)
{
	WCHAR *wide;
	int length;
	UINT id;

	if (name == NULL)
	{
		return 0;
	}
	length = utf8_to_utf16((const unsigned char *)name, strlen(name), NULL, 0);
	wide = malloc((length + 1) * sizeof(WCHAR));
	if (wide == NULL)
	{
		return 0;
	}
	utf8_to_utf16((const unsigned char *)name, strlen(name), wide, length);
	wide[length] = 0;
	id = register_message(wide);
	free(wide);
	return id;
}

EXPORT HWND GetForegroundWindow(void)
{
	Window active, focus, root_return, child;
	int revert, x, y, wx, wy;
	unsigned int mask;

	if (enter() == NULL)
	{
		return NULL;
	}
	active = get_cardinal(root(), "_NET_ACTIVE_WINDOW", XA_WINDOW, None);
	if (active == None)
	{
		XGetInputFocus(dpy, &focus, &revert);
		if (focus == PointerRoot)
		{
			focus = XQueryPointer(dpy, root(), &root_return, &child, &x, &y, &wx, &wy, &mask) ? child : None;
		}
		active = top_level(focus);
	}
	leave();
	return (HWND)(uintptr_t)active;
}

EXPORT WINBOOL EnumWindows(WNDENUMPROC callback, LPARAM lParam)
{
	Window root_return, parent, *children = NULL, *windows = NULL, client;
	unsigned long count = 0, i;
	unsigned int child_count;
	long *data;
	int wm;

	if (callback == NULL || enter() == NULL)
	{
		return 0;
	}
	data = (long *)get_property(root(), atom("_NET_CLIENT_LIST_STACKING"), XA_WINDOW, 32, NULL, &count);
	if (data != NULL)
	{
		windows = malloc((count + 1) * sizeof(Window));
		for (i = 0; windows != NULL && i < count; i++)
		{
			windows[i] = data[count - 1 - i];
		}
		XFree(data);
	}
	else if (XQueryTree(dpy, root(), &root_return, &parent, &children, &child_count))
	{
		wm = wm_running();
		count = child_count;
		windows = malloc((count + 1) * sizeof(Window));
		for (i = 0; windows != NULL && i < count; i++)
		{
			client = wm ? client_below(children[count - 1 - i]) : None;
			windows[i] = client != None ? client : children[count - 1 - i];
		}
		if (children != NULL)
		{
			XFree(children);
		}
	}
	leave();
	if (windows == NULL)
	{
		return 0;
	}
	for (i = 0; i < count; i++)
	{
		if (!callback((HWND)(uintptr_t)windows[i], lParam))
		{
			break;
		}
	}
	free(windows);
	return i == count;
}

EXPORT int GetWindowTextLengthW(HWND hWnd)
{
	int length;

	if (enter() == NULL)
	{
		return 0;
	}
	length = window_title((Window)(uintptr_t)hWnd, NULL, 0);
	leave();
	return length;
}

EXPORT int GetWindowTextW(HWND hWnd, WCHAR *text, int max)
{
	int length;

	if (text == NULL || max <= 0)
	{
		return 0;
	}
	text[0] = 0;
	if (enter() == NULL)
	{
		return 0;
	}
	length = window_title((Window)(uintptr_t)hWnd, text, max - 1);
	leave();
	if (length > max - 1)
	{
		length = max - 1;
	}
	text[length] = 0;
	return length;
}

/* X has no threads of windows: the thread returned is the process's main thread, whose id on Linux is the process id. */
EXPORT DWORD GetWindowThreadProcessId(HWND hWnd, DWORD *processId)
{
	DWORD pid = 0;

	if (enter() != NULL)
	{
		pid = (DWORD)get_cardinal((Window)(uintptr_t)hWnd, "_NET_WM_PID", XA_CARDINAL, 0);
		if (pid == 0)
		{
			pid = client_pid((Window)(uintptr_t)hWnd);
		}
		leave();
	}
	if (processId != NULL)
	{
		*processId = pid;
	}
	return pid;
}

EXPORT WINBOOL IsWindowVisible(HWND hWnd)
{
	int visible;

	if (enter() == NULL)
	{
		return 0;
	}
	visible = is_visible((Window)(uintptr_t)hWnd);
	leave();
	return visible;
}

EXPORT WINBOOL IsIconic(HWND hWnd)
{
	Window w = (Window)(uintptr_t)hWnd;
	int iconic;

	if (enter() == NULL)
	{
		return 0;
	}
	iconic = wm_state(w) == IconicState || has_atom(w, "_NET_WM_STATE", "_NET_WM_STATE_HIDDEN");
	leave();
	return iconic;
}

EXPORT WINBOOL IsZoomed(HWND hWnd)
{
	Window w = (Window)(uintptr_t)hWnd;
	int zoomed;

	if (enter() == NULL)
	{
		return 0;
	}
	zoomed = has_atom(w, "_NET_WM_STATE", "_NET_WM_STATE_MAXIMIZED_VERT") && has_atom(w, "_NET_WM_STATE", "_NET_WM_STATE_MAXIMIZED_HORZ");
	leave();
	return zoomed;
}

EXPORT UINT SendInput(UINT count, INPUT *inputs, int size)
{
	int event, error, major, minor, up, taken, shifted;
	UINT i, sent = 0;
	KEYBDINPUT *key;
	KeyCode kc, shift;

	if (inputs == NULL || size != (int)sizeof(INPUT) || enter() == NULL)
	{
		return 0;
	}
	if (!XTestQueryExtension(dpy, &event, &error, &major, &minor))
	{
		leave();
		return 0;
	}
	load_keymap();
	for (i = 0; i < count; i++)
	{
		if (inputs[i].type != INPUT_KEYBOARD)
		{
			continue;
		}
		key = &inputs[i].u.ki;
		up = (key->dwFlags & KEYEVENTF_KEYUP) != 0;
		shifted = 0;
		if (key->dwFlags & KEYEVENTF_UNICODE)
		{
			taken = unicode_keycode(key->wScan, up, &kc, &shifted);
		}
		else
		{
			kc = key->dwFlags & KEYEVENTF_SCANCODE ? scan_keycode(key->wScan, (key->dwFlags & KEYEVENTF_EXTENDEDKEY) != 0) : 0;
			taken = kc != 0;
		}
		if (kc != 0 && shifted && !up)
		{
			shift = keysym_keycode(XK_Shift_L, NULL);
			XTestFakeKeyEvent(dpy, shift, True, CurrentTime);
			XTestFakeKeyEvent(dpy, kc, True, CurrentTime);
			XTestFakeKeyEvent(dpy, shift, False, CurrentTime);
		}
		else if (kc != 0)
		{
			XTestFakeKeyEvent(dpy, kc, !up, CurrentTime);
		}
		sent += taken;
	}
	if (keymap != NULL)
	{
		XFree(keymap);
		keymap = NULL;
	}
	leave();
	return sent;
}

/* Gives the spare keycodes that typed characters borrowed back to the keyboard. */
__attribute__((destructor)) static void release_spares(void)
{
	KeySym none = NoSymbol;
	int i;

	if (dpy == NULL || pthread_mutex_trylock(&lock) != 0)
	{
		return;
	}
	for (i = 0; i < spare_count; i++)
	{
		if (spare_used[i])
		{
			XChangeKeyboardMapping(dpy, spare[i], 1, &none, 1);
		}
	}
	XCloseDisplay(dpy);
	dpy = NULL;
	pthread_mutex_unlock(&lock);
}
