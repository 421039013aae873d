/* Stand-in for the named-pipe functions of kernel32.dll off Windows; Mono reaches it through a
   dllmap in the config file of the assembly that declares the DllImport (see ../Stubs.targets).
   The pipe \\.\pipe\<name> is the SOCK_SEQPACKET Unix socket <PELRAVEL_MACHINE>/pipe.<name> (/tmp
   when the variable is unset), so message boundaries are kept: one WriteFile is one ReadFile.
   One server instance a name; GetLastError gives the Win32 error codes set in errno. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <sys/un.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_BROKEN_PIPE 109
#define ERROR_INVALID_NAME 123
#define ERROR_MORE_DATA 234
#define ERROR_PIPE_CONNECTED 535
#define ERROR_OPERATION_ABORTED 995

struct pipe {
	int listener;
	int conn;
	char path[sizeof(((struct sockaddr_un *)0)->sun_path)];
};

static int pipe_address(const char *name, struct sockaddr_un *addr)
{
	const char *prefix = "\\\\.\\pipe\\";
	const char *dir = getenv("PELRAVEL_MACHINE");
	memset(addr, 0, sizeof *addr);
	addr->sun_family = AF_UNIX;
	if (name == NULL || strncasecmp(name, prefix, strlen(prefix)) != 0)
		return 0;
	int n = snprintf(addr->sun_path, sizeof addr->sun_path, "%s/pipe.%s", dir && *dir ? dir : "/tmp", name + strlen(prefix));
	return n > 0 && (size_t)n < sizeof addr->sun_path;
}

/* A message longer than the buffer fills it and fails with ERROR_MORE_DATA (the rest is lost). */
static BOOL receive(int fd, void *buffer, DWORD size, DWORD *read)
{
	ssize_t r;
	do
		r = recv(fd, buffer, size, MSG_TRUNC);
	while (r < 0 && errno == EINTR);
	*read = r <= 0 ? 0 : (DWORD)r > size ? size : (DWORD)r;
	errno = r <= 0 ? ERROR_BROKEN_PIPE : (DWORD)r > size ? ERROR_MORE_DATA : 0;
	return r > 0 && (DWORD)r <= size;
}

static BOOL transmit(int fd, const void *buffer, DWORD size, DWORD *written)
{
	ssize_t r;
	do
		r = send(fd, buffer, size, MSG_NOSIGNAL);
	while (r < 0 && errno == EINTR);
	*written = r < 0 ? 0 : (DWORD)r;
	errno = r < 0 ? ERROR_BROKEN_PIPE : 0;
	return r >= 0;
}

intptr_t CreateNamedPipe(const char *name, DWORD openMode, DWORD pipeMode, DWORD maxInstances, DWORD outSize, DWORD inSize, DWORD defaultTimeOut, void *securityAttributes)
{
	struct sockaddr_un addr;
	if (!pipe_address(name, &addr)) {
		errno = ERROR_INVALID_NAME;
		return INVALID_HANDLE_VALUE;
	}
	int fd = socket(AF_UNIX, SOCK_SEQPACKET | SOCK_CLOEXEC, 0);
	unlink(addr.sun_path);
	if (fd < 0 || bind(fd, (struct sockaddr *)&addr, sizeof addr) < 0 || listen(fd, 16) < 0) {
		if (fd >= 0)
			close(fd);
		errno = ERROR_ACCESS_DENIED;
		return INVALID_HANDLE_VALUE;
	}
	struct pipe *p = calloc(1, sizeof *p);
	p->listener = fd;
	p->conn = -1;
	strcpy(p->path, addr.sun_path);
	return (intptr_t)p;
}

/* Waits for a client; an interrupted wait fails, so an aborted thread can leave it. */
BOOL ConnectNamedPipe(intptr_t handle, void *overlapped)
{
	struct pipe *p = (struct pipe *)handle;
	if (p->conn >= 0) {
		errno = ERROR_PIPE_CONNECTED;
		return 0;
	}
	p->conn = accept(p->listener, NULL, NULL);
	errno = p->conn < 0 ? ERROR_OPERATION_ABORTED : 0;
	return p->conn >= 0;
}

BOOL ReadFile(intptr_t handle, void *buffer, DWORD size, DWORD *read, void *overlapped)
{
	return receive(((struct pipe *)handle)->conn, buffer, size, read);
}

BOOL WriteFile(intptr_t handle, const void *buffer, DWORD size, DWORD *written, void *overlapped)
{
	return transmit(((struct pipe *)handle)->conn, buffer, size, written);
}

/* A sent message is already in the client's queue. */
BOOL FlushFileBuffers(intptr_t handle)
{
	return 1;
}

BOOL DisconnectNamedPipe(intptr_t handle)
{
	struct pipe *p = (struct pipe *)handle;
	if (p->conn >= 0)
		close(p->conn);
	p->conn = -1;
	return 1;
}

BOOL CloseHandle(intptr_t handle)
{
	struct pipe *p = (struct pipe *)handle;
	DisconnectNamedPipe(handle);
	close(p->listener);
	unlink(p->path);
	free(p);
	return 1;
}

/* Fails at once when the pipe does not exist, like Windows; the stand-in has no busy state. */
BOOL WaitNamedPipe(const char *name, DWORD timeOut)
{
	struct sockaddr_un addr;
	struct stat st;
	if (pipe_address(name, &addr) && stat(addr.sun_path, &st) == 0 && S_ISSOCK(st.st_mode))
		return 1;
	errno = ERROR_FILE_NOT_FOUND;
	return 0;
}

/* Connect, one request, one reply, close. The time-out (0: 50 ms, 0xFFFFFFFF: none) bounds the
   wait for the server to take the connection. */
BOOL CallNamedPipe(const char *name, const void *inBuffer, DWORD inSize, void *outBuffer, DWORD outSize, DWORD *read, DWORD timeOut)
{
	struct sockaddr_un addr;
	DWORD written;
	*read = 0;
	if (!pipe_address(name, &addr)) {
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	int fd = socket(AF_UNIX, SOCK_SEQPACKET | SOCK_CLOEXEC, 0);
	if (timeOut != 0xFFFFFFFF) {
		DWORD ms = timeOut == 0 ? 50 : timeOut;
		struct timeval tv = { ms / 1000, (ms % 1000) * 1000 };
		setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
	}
	if (fd < 0 || connect(fd, (struct sockaddr *)&addr, sizeof addr) < 0) {
		if (fd >= 0)
			close(fd);
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	BOOL ok = transmit(fd, inBuffer, inSize, &written) && receive(fd, outBuffer, outSize, read);
	int error = errno;
	close(fd);
	errno = error;
	return ok;
}
