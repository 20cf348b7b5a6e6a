/* Stands in for ole32.dll's CoCreateInstance, which Mono calls to create a COM class from its
   CLSID. The only class known is the imaging library's factory, made by the managed stand-in
   Imaging.Factory (Imaging.dll). */
#include <stdint.h>
#include <string.h>
#include "bridge.h"

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

static const GUID clsid_imaging_factory =
    { 0x327ABDA8, 0x072B, 0x11D3, { 0x9D, 0x7B, 0x00, 0x00, 0xF8, 0x1E, 0xF3, 0x2E } };

/* Filled by Imaging.Factory.Register: create returns a new factory's IUnknown. */
static struct { void *(*create)(void); } imaging;

int32_t CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **object)
{
    void *unknown;
    void **vtable;
    int32_t hr;

    *object = 0;
    if (memcmp(clsid, &clsid_imaging_factory, sizeof(GUID)))
        return (int32_t)0x80040154; /* REGDB_E_CLASSNOTREG */
    unknown = STAND_IN_TABLE(imaging, "Imaging.dll", "Imaging", "Factory")->create();
    /* Hand out the interface asked for: QueryInterface, then drop the first reference. */
    vtable = *(void ***)unknown;
    hr = ((int32_t (*)(void *, const GUID *, void **))vtable[0])(unknown, iid, object);
    ((uint32_t (*)(void *))vtable[2])(unknown);
    return hr;
}
