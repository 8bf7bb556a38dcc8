/* Stand-in for Windows: the Winsock events and sockets the library calls. Not Windows; an event is
   a handle of the stand-in (manual-reset: once set it stays set until reset), a socket the C
   library's. */
#include <unistd.h>
#include "k32.h"

HANDLE_OBJECT *WSACreateEvent(void)
{
    HANDLE_OBJECT *h = k32_malloc(sizeof(HANDLE_OBJECT));
    if (h != NULL)
        h->kind = HANDLE_EVENT;
    return h;
}

int WSASetEvent(HANDLE_OBJECT *h)
{
    if (h == NULL || h->kind != HANDLE_EVENT)
        return 0;
    __atomic_store_n(&h->value, 1, __ATOMIC_SEQ_CST);
    return 1;
}

int WSAResetEvent(HANDLE_OBJECT *h)
{
    if (h == NULL || h->kind != HANDLE_EVENT)
        return 0;
    __atomic_store_n(&h->value, 0, __ATOMIC_SEQ_CST);
    return 1;
}

/* Answers the index of the first set event (every event, when waitAll), waiting up to timeout
   milliseconds (0xFFFFFFFF: for ever) for it; 258 (WSA_WAIT_TIMEOUT) when none is set by then. */
uint32_t WSAWaitForMultipleEvents(uint32_t count, HANDLE_OBJECT **events, int waitAll, uint32_t timeout, int alertable)
{
    (void)alertable;
    for (uint32_t waited = 0;; waited++) {
        uint32_t set = 0, first = count;
        for (uint32_t i = 0; i < count; i++)
            if (__atomic_load_n(&events[i]->value, __ATOMIC_SEQ_CST)) {
                set++;
                if (first == count)
                    first = i;
            }
        if (waitAll ? set == count : set > 0)
            return waitAll ? 0 : first;
        if (timeout != 0xFFFFFFFFu && waited >= timeout)
            return 258;
        usleep(1000);
    }
}

int closesocket(uint32_t s) { return close((int)s) == 0 ? 0 : -1; }
