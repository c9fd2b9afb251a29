/*
 * STAND-IN: modem lines of a USB-serial adapter, for a Linux pseudo-terminal.
 *
 * Loaded with LD_PRELOAD under mono. Mono's SerialPort.Open sets and reads the
 * modem lines (DTR, RTS, ...) with the ioctls TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC,
 * which a pseudo-terminal refuses with ENOTTY. Where the real ioctl refuses, this
 * library keeps the lines itself, so that the program's own System.IO.Ports code
 * opens the stand-in device (stubs/altelix_device.py). Every other ioctl passes through.
 *
 * Build: gcc -shared -fPIC -o stubs/libptyshim.so stubs/ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *) = 0;
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == 0 || errno != ENOTTY)
        return result;

    switch (request)
    {
    case TIOCMGET:
        *(int *)arg = modem_lines;
        return 0;
    case TIOCMSET:
        modem_lines = *(int *)arg;
        return 0;
    case TIOCMBIS:
        modem_lines |= *(int *)arg;
        return 0;
    case TIOCMBIC:
        modem_lines &= ~*(int *)arg;
        return 0;
    }
    return result;
}
