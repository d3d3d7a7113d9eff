/*
 * Stand-in for the five event calls of the Windows API (kernel32.dll) that SyncObjectEvent in
 * PtHttpServer.cs makes, which Mono lacks: events on pthreads. Not Windows' kernel32.
 * Pt2DClasses.dll.config maps kernel32.dll to this library.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 0x102u
#define INFINITE 0xFFFFFFFFu

typedef struct {
    pthread_mutex_t mutex;
    pthread_cond_t cond;
    int manualReset, signalled;
} Event;

EXPORT Event *CreateEventW(void *attributes, int32_t manualReset, int32_t initialState, const void *name)
{
    (void)attributes; (void)name;
    Event *e = calloc(1, sizeof *e);
    pthread_mutex_init(&e->mutex, NULL);
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&e->cond, &attr);
    e->manualReset = manualReset;
    e->signalled = initialState;
    return e;
}
EXPORT Event *CreateEvent(void *attributes, int32_t manualReset, int32_t initialState, const void *name)
{
    return CreateEventW(attributes, manualReset, initialState, name);
}
EXPORT int32_t SetEvent(Event *e)
{
    pthread_mutex_lock(&e->mutex);
    e->signalled = 1;
    pthread_cond_broadcast(&e->cond);
    pthread_mutex_unlock(&e->mutex);
    return 1;
}
EXPORT int32_t ResetEvent(Event *e)
{
    pthread_mutex_lock(&e->mutex);
    e->signalled = 0;
    pthread_mutex_unlock(&e->mutex);
    return 1;
}
/* 0 when the event is signalled within ms milliseconds, 0x102 when the time is up */
EXPORT uint32_t WaitForSingleObject(Event *e, uint32_t ms)
{
    struct timespec end;
    clock_gettime(CLOCK_MONOTONIC, &end);
    end.tv_sec += ms / 1000;
    end.tv_nsec += (long)(ms % 1000) * 1000000L;
    if (end.tv_nsec >= 1000000000L) { end.tv_sec++; end.tv_nsec -= 1000000000L; }
    int timedOut = 0;
    pthread_mutex_lock(&e->mutex);
    while (!e->signalled && !timedOut) {
        if (ms == INFINITE) pthread_cond_wait(&e->cond, &e->mutex);
        else timedOut = pthread_cond_timedwait(&e->cond, &e->mutex, &end) == ETIMEDOUT;
    }
    int signalled = e->signalled;
    if (signalled && !e->manualReset) e->signalled = 0;
    pthread_mutex_unlock(&e->mutex);
    return signalled ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
}
EXPORT int32_t CloseHandle(Event *e)
{
    pthread_cond_destroy(&e->cond);
    pthread_mutex_destroy(&e->mutex);
    free(e);
    return 1;
}
