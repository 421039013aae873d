/* Stand-in for the WinIo physical-memory driver DLL (WinIo64.dll) off Windows; Mono reaches it
   through a dllmap (see ../Stubs.targets). The physical window 0xFC000800-0xFC0008FF is the
   simulated notebook's EC RAM, <PELRAVEL_MACHINE>/ec.bin (EC address = offset); a 32-bit access
   may be unaligned but must lie inside the window. */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef int BOOL;
#define WINDOW 0xFC000800u
#define WINDOW_SIZE 0x100u

static int open_ec(uintptr_t address)
{
	char path[4096];
	const char *dir = getenv("PELRAVEL_MACHINE");
	if (address < WINDOW || address + 4 > WINDOW + WINDOW_SIZE || dir == NULL)
		return -1;
	snprintf(path, sizeof path, "%s/ec.bin", dir);
	return open(path, O_RDWR | O_CLOEXEC);
}

BOOL InitializeWinIo(void)
{
	int fd = open_ec(WINDOW);
	if (fd >= 0)
		close(fd);
	return fd >= 0;
}

/* Each access opens and closes the image, so there is nothing to release. */
void ShutdownWinIo(void)
{
}

BOOL GetPhysLong(uintptr_t address, uint32_t *value)
{
	unsigned char b[4];
	int fd = open_ec(address);
	if (fd < 0)
		return 0;
	ssize_t r = pread(fd, b, 4, address - WINDOW);
	close(fd);
	if (r != 4)
		return 0;
	*value = b[0] | b[1] << 8 | b[2] << 16 | (uint32_t)b[3] << 24;
	return 1;
}

BOOL SetPhysLong(uintptr_t address, uint32_t value)
{
	unsigned char b[4] = { value, value >> 8, value >> 16, value >> 24 };
	int fd = open_ec(address);
	if (fd < 0)
		return 0;
	ssize_t r = pwrite(fd, b, 4, address - WINDOW);
	close(fd);
	return r == 4;
}
