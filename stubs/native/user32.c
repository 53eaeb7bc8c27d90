// Stand-in for the Windows window manager (user32.dll): one window with a title, position and size.
#include <stdint.h>
#include <string.h>

static int opened, wx, wy, ww, wh;
static char title[512];
#define HWND ((void *)1)

void user32_open(const char *t, int width, int height)
{
    opened = t != 0;
    strncpy(title, t ? t : "", sizeof title - 1);
    wx = wy = 0;
    ww = width;
    wh = height;
}

const char *user32_title(void)
{
    return title;
}

void user32_rect(int *x, int *y, int *w, int *h)
{
    *x = wx;
    *y = wy;
    *w = ww;
    *h = wh;
}

void *FindWindow(const char *className, const char *windowName)
{
    return opened && windowName && strcmp(windowName, title) == 0 ? HWND : 0;
}

// 1 = SWP_NOSIZE: keep the size.
int SetWindowPos(void *hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
{
    if (hwnd != HWND)
        return 0;
    wx = x;
    wy = y;
    if (!(flags & 1))
    {
        ww = cx;
        wh = cy;
    }
    return 1;
}

// The title arrives as UTF-16 (CharSet.Unicode) and is kept as UTF-8.
int SetWindowText(void *hwnd, const uint16_t *s)
{
    if (hwnd != HWND)
        return 0;
    size_t n = 0;
    for (; *s && n < sizeof title - 5; s++)
    {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        }
        if (c < 0x80)
            title[n++] = c;
        else if (c < 0x800)
        {
            title[n++] = 0xC0 | c >> 6;
            title[n++] = 0x80 | (c & 0x3F);
        }
        else if (c < 0x10000)
        {
            title[n++] = 0xE0 | c >> 12;
            title[n++] = 0x80 | (c >> 6 & 0x3F);
            title[n++] = 0x80 | (c & 0x3F);
        }
        else
        {
            title[n++] = 0xF0 | c >> 18;
            title[n++] = 0x80 | (c >> 12 & 0x3F);
            title[n++] = 0x80 | (c >> 6 & 0x3F);
            title[n++] = 0x80 | (c & 0x3F);
        }
    }
    title[n] = 0;
    return 1;
}
