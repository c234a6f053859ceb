/* Stand-in for Windows' user32.dll, which Mono has not: only SendNotifyMessage, called by
   RenderForm.WndProc after each frame with WM_PAINT. As on Windows, the window then receives
   WM_PAINT again: under Mono a control's handle is its X11 window, so its area is cleared with
   exposures, and the Expose that the X server sends is turned into WM_PAINT by Mono. libX11 is
   opened at run time, and the display once. */
#include <dlfcn.h>
#include <stddef.h>

#define WM_PAINT 0x000f

int SendNotifyMessage(void *hWnd, int msg, void *wParam, void *lParam)
{
	static void *display;
	static int (*clearArea)(void *, unsigned long, int, int, unsigned int, unsigned int, int);
	static int (*flush)(void *);

	if (msg != WM_PAINT)
		return 0;
	if (display == NULL)
	{
		void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
		void *(*openDisplay)(const char *) = x11 ? dlsym(x11, "XOpenDisplay") : NULL;
		clearArea = x11 ? dlsym(x11, "XClearArea") : NULL;
		flush = x11 ? dlsym(x11, "XFlush") : NULL;
		display = openDisplay ? openDisplay(NULL) : NULL;
		if (display == NULL)
			return 0;
	}
	clearArea(display, (unsigned long)hWnd, 0, 0, 0, 0, 1);
	flush(display);
	return 1;
}
