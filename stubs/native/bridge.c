/* Stands in for nothing on the phone: the glue between the phone's native stand-ins (coredll,
 * aygshell, mh1, HTCSensorSDK, ole32, all in this one library) and their managed halves.
 *
 * Convention: each C file keeps a static struct of function pointers and, on its first call,
 * hands it to stand_in_register() with the managed class that fills it. The class is found in
 * `assembly_file`, which lies in this library's own folder (beside the program), and its static
 * `Register(IntPtr table)` writes Marshal.GetFunctionPointerForDelegate of delegates it keeps in
 * static fields into the table, one IntPtr per member, in the order of the C struct. The
 * assembly is opened in the application domain of the first call (the program's) through Mono's
 * embedding API, found in the running process with dlsym. Function pointers that came from
 * managed code (window procedures, the message store's advise callbacks) are called from C, never
 * turned back into delegates: a managed half that has one to call hands it to an exported C
 * function through [DllImport("libdevice.so")] (CallWindowProc in win.c); the managed halves tell
 * the C files of events the same way (stand_in_store_changed in mh1.c, stand_in_show_notification
 * in sys.c). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include "bridge.h"

typedef void *(*get_domain_fn)(void);
typedef void *(*thread_attach_fn)(void *domain);
typedef void *(*assembly_open_fn)(void *domain, const char *name);
typedef void *(*get_image_fn)(void *assembly);
typedef void *(*class_from_name_fn)(void *image, const char *name_space, const char *name);
typedef void *(*get_method_fn)(void *klass, const char *name, int param_count);
typedef void *(*runtime_invoke_fn)(void *method, void *obj, void **params, void **exc);

void stand_in_register(const char *assembly_file, const char *name_space, const char *class_name, void *table)
{
    Dl_info info;
    char path[PATH_MAX], *folder_end;
    void *domain, *assembly, *klass, *method, *exc = NULL;
    void *args[1] = { &table };

    get_domain_fn get_domain = (get_domain_fn)dlsym(RTLD_DEFAULT, "mono_domain_get");
    thread_attach_fn thread_attach = (thread_attach_fn)dlsym(RTLD_DEFAULT, "mono_thread_attach");
    assembly_open_fn assembly_open = (assembly_open_fn)dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
    get_image_fn get_image = (get_image_fn)dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
    class_from_name_fn class_from_name = (class_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    get_method_fn get_method = (get_method_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    runtime_invoke_fn runtime_invoke = (runtime_invoke_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");

    dladdr((void *)stand_in_register, &info);
    snprintf(path, sizeof path, "%s", info.dli_fname);
    folder_end = strrchr(path, '/');
    folder_end = folder_end ? folder_end + 1 : path;
    snprintf(folder_end, sizeof path - (folder_end - path), "%s", assembly_file);

    domain = get_domain();
    thread_attach(domain);
    assembly = assembly_open(domain, path);
    klass = assembly ? class_from_name(get_image(assembly), name_space, class_name) : NULL;
    method = klass ? get_method(klass, "Register", 1) : NULL;
    if (method)
        runtime_invoke(method, NULL, args, &exc);
    if (!method || exc)
        fprintf(stderr, "stand-in: %s.%s.Register in %s failed\n", name_space, class_name, path);
}
