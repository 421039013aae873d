/* Stand-in for newdev.dll's DiInstallDriverW (Windows' driver installation) off Windows; Mono
   reaches it through a dllmap (see ../Stubs.targets). Each call appends the line
   "<flags><TAB><INF path>" to <PELRAVEL_MACHINE>/newdev.txt, the simulated notebook's installed
   drivers, and answers that a reboot is needed while <PELRAVEL_MACHINE>/newdev.reboot exists. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef int BOOL;

BOOL DiInstallDriverW(void *parent, const uint16_t *inf, uint32_t flags, BOOL *need_reboot)
{
	char path[4096];
	const char *dir = getenv("PELRAVEL_MACHINE");
	FILE *f;
	if (dir == NULL)
		return 0;
	snprintf(path, sizeof path, "%s/newdev.txt", dir);
	if (!(f = fopen(path, "a")))
		return 0;
	/* The path comes as UTF-16 and is written as UTF-8. */
	fprintf(f, "%u\t", flags);
	for (; *inf; inf++)
		if (*inf < 0x80)
			fputc(*inf, f);
		else if (*inf < 0x800)
			fprintf(f, "%c%c", 0xC0 | *inf >> 6, 0x80 | (*inf & 0x3F));
		else
			fprintf(f, "%c%c%c", 0xE0 | *inf >> 12, 0x80 | (*inf >> 6 & 0x3F), 0x80 | (*inf & 0x3F));
	fputc('\n', f);
	fclose(f);
	snprintf(path, sizeof path, "%s/newdev.reboot", dir);
	*need_reboot = access(path, F_OK) == 0;
	return 1;
}
