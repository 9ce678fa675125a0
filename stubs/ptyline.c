/*
 * Stand-in for the modem-control lines (DTR/RTS) that a Linux pseudo terminal lacks.
 * Mono's SerialPort sets DTR/RTS when it opens a port, with TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC;
 * a pty refuses those with ENOTTY, so the port cannot open. Loaded with LD_PRELOAD, this ioctl
 * passes every call to the real one and turns only those four, refused on a pty, into success.
 * Build: gcc -shared -fPIC -o stubs/ptyline.so stubs/ptyline.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc < 0 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;    /* no line raised */
        return 0;
    }
    return rc;
}
