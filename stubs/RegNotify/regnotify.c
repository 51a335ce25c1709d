// Stand-in for the Win32 calls 044's microphone registry listener (RegListener) makes, for Mono on Linux, mapped by
// MultimediaAddin.dll.config: kernel32 CreateEvent, SetEvent, WaitForMultipleObjects (events over pthreads) and
// advapi32 RegOpenKeyEx, RegNotifyChangeKeyValue for HKLM keys, which Mono keeps as folders under
// $MONO_REGISTRY_PATH/LocalMachine (else /etc/mono/registry/LocalMachine), the key path in lower case: a change of
// the key's folder (a value written by any process) signals the event once, as the asynchronous Windows call does.
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/inotify.h>
#include <time.h>
#include <unistd.h>

typedef struct { int manual, signaled; } Event;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;

void *CreateEvent(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
    Event *event = calloc(1, sizeof(Event));
    event->manual = manualReset;
    event->signaled = initialState;
    return event;
}

int SetEvent(Event *event)
{
    pthread_mutex_lock(&lock);
    event->signaled = 1;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    return 1;
}

// Waits for any one of the events (bWaitAll is not supported); answers its index. The wait lasts at most one short
// slice, even for INFINITE, and then answers WAIT_TIMEOUT (258), so the caller's loop goes round again: back in
// managed code between slices, its thread lets Mono end the process.
uint32_t WaitForMultipleObjects(uint32_t count, Event **events, int waitAll, uint32_t milliseconds)
{
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_nsec += 200 * 1000000L;
    until.tv_sec += until.tv_nsec / 1000000000L;
    until.tv_nsec %= 1000000000L;
    pthread_mutex_lock(&lock);
    for (;;)
    {
        for (uint32_t i = 0; i < count; i++)
        {
            if (events[i]->signaled)
            {
                events[i]->signaled = events[i]->manual;
                pthread_mutex_unlock(&lock);
                return i;
            }
        }
        if (pthread_cond_timedwait(&changed, &lock, &until) != 0)
        {
            pthread_mutex_unlock(&lock);
            return 258;
        }
    }
}

// The key handle is the key's folder; only HKEY_LOCAL_MACHINE (0x80000002) is known. 2 = not found.
int RegOpenKeyEx(uintptr_t root, const uint16_t *subKey, int options, int sam, char **key)
{
    const char *store = getenv("MONO_REGISTRY_PATH");
    char path[4096];
    int length = snprintf(path, sizeof path - 256, "%s/LocalMachine/", store ? store : "/etc/mono/registry");
    for (; *subKey && length < (int)sizeof path - 1; subKey++)
        path[length++] = *subKey == '\\' ? '/' : (char)tolower(*subKey & 0x7f);
    path[length] = 0;
    if ((uint32_t)root != 0x80000002u || access(path, F_OK) != 0)
        return 2;
    *key = strdup(path);
    return 0;
}

typedef struct { char *key; Event *event; } Watch;

static void *WatchKey(void *argument)
{
    Watch *watch = argument;
    char buffer[4096];
    int fd = inotify_init();
    if (fd >= 0 && inotify_add_watch(fd, watch->key, IN_CLOSE_WRITE | IN_MOVED_TO | IN_CREATE | IN_DELETE) >= 0
        && read(fd, buffer, sizeof buffer) > 0)
        SetEvent(watch->event);
    if (fd >= 0)
        close(fd);
    free(watch);
    return NULL;
}

int RegNotifyChangeKeyValue(char *key, int watchSubtree, int filter, Event *event, int asynchronous)
{
    if (key == NULL)
        return 6;
    Watch *watch = malloc(sizeof(Watch));
    watch->key = key;
    watch->event = event;
    pthread_t thread;
    if (pthread_create(&thread, NULL, WatchKey, watch) != 0)
        return 8;
    pthread_detach(thread);
    return 0;
}
