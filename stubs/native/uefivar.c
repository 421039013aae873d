/* Stand-in for the notebook's firmware-variable access DLL (UEFIVaribleDll.dll) off Windows; Mono
   reaches it through a dllmap (see ../Stubs.targets). A variable is the file
   <PELRAVEL_MACHINE>/uefi/<name>-<guid> (the guid as the caller writes it, braces included); its
   bytes are the variable's value. The callers' buffers hold 4096 bytes. */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef int BOOL;
#define BOX_SIZE 4096

static int open_variable(const char *name, const char *guid, int flags)
{
	char path[4096];
	const char *dir = getenv("PELRAVEL_MACHINE");
	if (dir == NULL)
		return -1;
	snprintf(path, sizeof path, "%s/uefi/%s-%s", dir, name, guid);
	return open(path, flags | O_CLOEXEC, 0644);
}

/* Copies the variable's bytes into box and returns their count; 0 when it does not exist. */
int GetUEFIVariableEx(const char *name, const char *guid, unsigned char *box)
{
	int fd = open_variable(name, guid, O_RDONLY);
	ssize_t r;
	if (fd < 0)
		return 0;
	r = read(fd, box, BOX_SIZE);
	close(fd);
	return r < 0 ? 0 : (int)r;
}

/* Stores the first len bytes of box as the variable's value. */
BOOL SetUEFIVariableEx(const char *name, const char *guid, const unsigned char *box, int len)
{
	int fd = open_variable(name, guid, O_WRONLY | O_CREAT | O_TRUNC);
	ssize_t r;
	if (fd < 0)
		return 0;
	r = write(fd, box, len);
	close(fd);
	return r == len;
}
