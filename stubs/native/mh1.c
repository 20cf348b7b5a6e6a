/* Stands in for mh1.dll, the program's own library over the phone's message store (MAPI) and
 * contacts: sending and saving SMS go into the stand-in's store (the managed half,
 * Device.Native.Mh1, over Device.MessageStore), each change the store reports to an SMS folder
 * is handed to the callbacks registered with MessStoreAdvise, and ContactEdit opens the
 * stand-in's contact card. */
#include <stdint.h>
#include <string.h>
#include "bridge.h"

typedef void (*notify_fn)(void *notification);

static struct
{
    int (*SendSMSMR)(char **recipients, int count, const char *from, const char *body, int unicode);
    int (*SaveToDraftsMR)(char **recipients, int count, const char *from, const char *body, int unicode);
    void (*ContactEdit)(int oid, void *hwnd);
} mh1;

#define M STAND_IN_TABLE(mh1, "Device.dll", "Device.Native", "Mh1")

/* recipients holds count address, name pairs. */
int SendSMSMR(char **recipients, int count, const char *from, const char *body, int unicode)
{
    return M->SendSMSMR(recipients, count, from, body, unicode);
}

int SaveToDraftsMR(char **recipients, int count, const char *from, const char *body, int unicode)
{
    return M->SaveToDraftsMR(recipients, count, from, body, unicode);
}

void ContactEdit(int oid, void *hwnd) { M->ContactEdit(oid, hwnd); }

/* The callbacks registered with MessStoreAdvise; a connection is its index plus one. */
static struct
{
    notify_fn proc;
    unsigned mask;
} advised[16];

void *MessStoreAdvise(notify_fn proc, unsigned mask, const char *store_name)
{
    unsigned i;
    (void)M; /* the managed half starts passing the store's changes on */
    if (strcmp(store_name, "SMS") != 0)
        return NULL;
    for (i = 0; i < sizeof advised / sizeof advised[0]; i++)
        if (!advised[i].proc)
        {
            advised[i].proc = proc;
            advised[i].mask = mask;
            return (void *)(uintptr_t)(i + 1);
        }
    return NULL;
}

void MessStoreUnadvise(void *connection)
{
    advised[(uintptr_t)connection - 1].proc = NULL;
}

/* An entry id: its byte count and the bytes; count 0 and NULL when absent. */
struct entry_id
{
    uintptr_t count;
    const void *bytes;
};

/* A store notification as the program reads it: the event mask at 0, then at 8 the object
 * notification in pointer-sized slots (4 bytes on the phone): the item's id, its object type
 * (MAPI_MESSAGE), its folder's id, its old id and its old folder's id. */
struct notification
{
    uint32_t event_mask;
    uint32_t pad;
    struct
    {
        struct entry_id id;
        uintptr_t object_type;
        struct entry_id parent_id, old_id, old_parent_id;
    } object;
};

/* Called by the managed half for each change to an SMS folder (kind is the fnevObject... bit);
 * old_folder is NULL but for a move, which keeps the message's id. */
void stand_in_store_changed(unsigned kind, const uint8_t *id, int id_count, const uint8_t *folder, int folder_count,
    const uint8_t *old_folder, int old_folder_count)
{
    unsigned i;
    struct notification n;
    memset(&n, 0, sizeof n);
    n.event_mask = kind;
    n.object.id.count = id_count;
    n.object.id.bytes = id;
    n.object.object_type = 5; /* MAPI_MESSAGE */
    n.object.parent_id.count = folder_count;
    n.object.parent_id.bytes = folder;
    if (old_folder)
    {
        n.object.old_id = n.object.id;
        n.object.old_parent_id.count = old_folder_count;
        n.object.old_parent_id.bytes = old_folder;
    }
    for (i = 0; i < sizeof advised / sizeof advised[0]; i++)
        if (advised[i].proc && (advised[i].mask & kind))
            advised[i].proc(&n);
}
