/*
 * Stand-in shim for running on a pty, not part of the product. Mono's SerialPort.Open sets DTR
 * through modem-line ioctls, which a pseudo-terminal refuses on newer kernels; loaded with
 * LD_PRELOAD, this answers 0 where TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC is refused with ENOTTY or
 * EINVAL. A real serial port answers them itself and is unaffected.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list args;
	void *arg;
	int result;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && (errno == ENOTTY || errno == EINVAL) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)arg = 0;
		return 0;
	}
	return result;
}
