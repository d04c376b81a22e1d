/* Stand-in for pipecomdll.dll, the client end of the named pipe to the block editor. A Unix domain
   socket at $TMPDIR/NAME (/tmp/NAME when TMPDIR is unset) takes the named pipe's place. */
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

static int fd = -1;

int closepipeclient(void)
{
	if (fd >= 0)
		close(fd);
	fd = -1;
	return 0;
}

int openpipeclient(const char *name)
{
	struct sockaddr_un a = { .sun_family = AF_UNIX };
	const char *dir = getenv("TMPDIR");
	snprintf(a.sun_path, sizeof a.sun_path, "%s/%s", dir && *dir ? dir : "/tmp", name);
	closepipeclient();
	fd = socket(AF_UNIX, SOCK_STREAM, 0);
	if (fd >= 0 && connect(fd, (struct sockaddr *)&a, sizeof a) == 0)
		return 0;
	closepipeclient();
	return -1;
}

int writepipeclient(unsigned len, const unsigned char *data)
{
	return fd < 0 ? -1 : (int)send(fd, data, len, MSG_NOSIGNAL);
}

/* bytes waiting; -1 when not connected or the peer has gone (readable, yet nothing to read) */
int leninpipeclient(void)
{
	int n = 0;
	struct pollfd p = { fd, POLLIN, 0 };
	if (fd < 0 || ioctl(fd, FIONREAD, &n) < 0 || (n == 0 && poll(&p, 1, 0) > 0))
		return -1;
	return n;
}

/* blocks for at least min bytes, reads up to max */
int readpipeclient(unsigned min, unsigned max, unsigned char *data)
{
	unsigned got = 0;
	while (fd >= 0 && got < min) {
		ssize_t n = recv(fd, data + got, max - got, 0);
		if (n <= 0)
			return -1;
		got += n;
	}
	return fd < 0 ? -1 : (int)got;
}
