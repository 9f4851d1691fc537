/* Part of the ROV stand-in (stubs/rov), not of the program. A pseudo-terminal has no modem
   lines, so where TIOCMGET or TIOCMSET fails with ENOTTY this answers success, handing back
   the bits last set. On a real serial port it changes nothing. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    int *arg = va_arg(args, int *);
    va_end(args);
    if (!real)
        real = dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result != -1 || errno != ENOTTY)
        return result;
    if (request == TIOCMGET)
        *arg = lines;
    else if (request == TIOCMSET)
        lines = *arg;
    else
        return result;
    return 0;
}
