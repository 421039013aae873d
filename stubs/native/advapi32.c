/*
 * Stand-in for advapi32.dll service control (OpenSCManagerA, OpenServiceA, QueryServiceStatus,
 * StartServiceA, ControlService (stop), DeleteService, CloseServiceHandle) when running off Windows.
 *
 * The services are the lines "name=executable" of services.txt in the simulated notebook's folder
 * (environment variable PELRAVEL_MACHINE); a relative executable is taken from that folder.
 * Start runs mono-service on the executable with the lock file <folder>/<name, '_' for ' '>.lock
 * and the folder as working directory. While its lock file names a live process the service is
 * start-pending, and running once that process handles SIGTERM (mono-service sets that up after
 * OnStart); stop sends SIGTERM to the process and waits for it to end (unless it is the caller),
 * sending it again while it runs.
 */
#include <errno.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_CANNOT_ACCEPT_CTRL 1061
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_STOPPED 1
#define SERVICE_START_PENDING 2
#define SERVICE_RUNNING 4
#define SERVICE_ACCEPT_STOP 1
#define SERVICE_CONTROL_STOP 1

typedef struct {
	int type, state, controls, exit_code, specific_exit_code, check_point, wait_hint;
} SERVICE_STATUS;

typedef struct {
	char name[256];
	char exe[4096];
} service;

static int scm_handle;

static const char *machine(void)
{
	const char *dir = getenv("PELRAVEL_MACHINE");
	return dir ? dir : ".";
}

static void table_path(char *buf, size_t len)
{
	snprintf(buf, len, "%s/services.txt", machine());
}

static void lock_path(const service *s, char *buf, size_t len)
{
	char *p;
	int n = snprintf(buf, len, "%s/", machine());
	snprintf(buf + n, len - n, "%s.lock", s->name);
	for (p = buf + n; *p; p++)
		if (*p == ' ' || *p == '/')
			*p = '_';
}

/* Finds the service's line in the table; 1 when found. */
static int lookup(const char *name, service *s)
{
	char path[4096], line[4608];
	size_t n = strlen(name);
	int found = 0;
	FILE *f;
	table_path(path, sizeof path);
	if (!(f = fopen(path, "r")))
		return 0;
	while (!found && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, name, n) || line[n] != '=')
			continue;
		snprintf(s->name, sizeof s->name, "%s", name);
		if (line[n + 1] == '/')
			snprintf(s->exe, sizeof s->exe, "%s", line + n + 1);
		else
			snprintf(s->exe, sizeof s->exe, "%s/%s", machine(), line + n + 1);
		found = 1;
	}
	fclose(f);
	return found;
}

static int alive(pid_t pid)
{
	char path[64], stat[256];
	FILE *f;
	int zombie = 0;
	if (pid <= 0 || kill(pid, 0) != 0)
		return 0;
	snprintf(path, sizeof path, "/proc/%d/stat", (int)pid);
	if ((f = fopen(path, "r"))) {
		if (fgets(stat, sizeof stat, f) && strrchr(stat, ')'))
			zombie = strrchr(stat, ')')[2] == 'Z';
		fclose(f);
	}
	return !zombie;
}

/* The pid in the service's lock file when that process is alive, else 0. */
static pid_t running_pid(const service *s)
{
	char path[4608];
	int pid = 0;
	FILE *f;
	lock_path(s, path, sizeof path);
	if (!(f = fopen(path, "r")))
		return 0;
	if (fscanf(f, "%d", &pid) != 1)
		pid = 0;
	fclose(f);
	return alive(pid) ? pid : 0;
}

/* Whether the process catches SIGTERM, from the SigCgt mask in /proc/<pid>/status. */
static int accepts_stop(pid_t pid)
{
	char path[64], line[256];
	unsigned long long caught = 0;
	FILE *f;
	snprintf(path, sizeof path, "/proc/%d/status", (int)pid);
	if (!(f = fopen(path, "r")))
		return 0;
	while (fgets(line, sizeof line, f))
		if (sscanf(line, "SigCgt: %llx", &caught) == 1)
			break;
	fclose(f);
	return (caught >> (SIGTERM - 1)) & 1;
}

void *OpenSCManagerA(const char *machine_name, const char *database, unsigned access)
{
	return &scm_handle;
}

void *OpenServiceA(void *scm, const char *name, unsigned access)
{
	service *s = malloc(sizeof *s);
	if (!lookup(name, s)) {
		free(s);
		errno = ERROR_SERVICE_DOES_NOT_EXIST;
		return NULL;
	}
	return s;
}

int QueryServiceStatus(void *handle, SERVICE_STATUS *status)
{
	pid_t pid = running_pid(handle);
	int running = pid && accepts_stop(pid);
	memset(status, 0, sizeof *status);
	status->type = SERVICE_WIN32_OWN_PROCESS;
	status->state = running ? SERVICE_RUNNING : pid ? SERVICE_START_PENDING : SERVICE_STOPPED;
	status->controls = running ? SERVICE_ACCEPT_STOP : 0;
	return 1;
}

int StartServiceA(void *handle, unsigned argc, const char **argv)
{
	service *s = handle;
	char lock[4608], lock_arg[4611], dir_arg[4096];
	int rc;
	pid_t pid;
	if (running_pid(s)) {
		errno = ERROR_SERVICE_ALREADY_RUNNING;
		return 0;
	}
	lock_path(s, lock, sizeof lock);
	unlink(lock);
	snprintf(lock_arg, sizeof lock_arg, "-l:%s", lock);
	snprintf(dir_arg, sizeof dir_arg, "-d:%s", machine());
	if ((pid = fork()) < 0)
		return 0;
	if (pid == 0) {
		setsid();
		execlp("mono-service", "mono-service", lock_arg, dir_arg, s->exe, (char *)NULL);
		_exit(127);
	}
	/* mono-service puts the service in the background and returns at once. */
	if (waitpid(pid, &rc, 0) < 0 || !WIFEXITED(rc) || WEXITSTATUS(rc) != 0)
		return 0;
	return 1;
}

int ControlService(void *handle, unsigned control, SERVICE_STATUS *status)
{
	pid_t pid = running_pid(handle);
	struct timespec tick = { 0, 100000000 };
	int i;
	if (control != SERVICE_CONTROL_STOP || !pid) {
		errno = ERROR_SERVICE_NOT_ACTIVE;
		return 0;
	}
	if (!accepts_stop(pid)) {
		errno = ERROR_SERVICE_CANNOT_ACCEPT_CTRL;
		return 0;
	}
	kill(pid, SIGTERM);
	/* A service that stops itself cannot wait for its own end (Windows' call does not wait either).
	   mono-service loses a SIGTERM that comes just after it starts catching it, so the signal is
	   sent again every half second until the process ends. */
	for (i = 1; i <= 300 && pid != getpid() && alive(pid); i++) {
		nanosleep(&tick, NULL);
		if (i % 5 == 0)
			kill(pid, SIGTERM);
	}
	return QueryServiceStatus(handle, status);
}

int DeleteService(void *handle)
{
	service *s = handle;
	char path[4096], tmp[4100], line[4608];
	size_t n = strlen(s->name);
	FILE *in, *out;
	table_path(path, sizeof path);
	snprintf(tmp, sizeof tmp, "%s.new", path);
	if (!(in = fopen(path, "r")))
		return 0;
	if (!(out = fopen(tmp, "w"))) {
		fclose(in);
		return 0;
	}
	while (fgets(line, sizeof line, in))
		if (strncmp(line, s->name, n) || line[n] != '=')
			fputs(line, out);
	fclose(in);
	fclose(out);
	return rename(tmp, path) == 0;
}

int CloseServiceHandle(void *handle)
{
	if (handle != &scm_handle)
		free(handle);
	return 1;
}
