/* Stands in for nothing on the phone: the glue that lets the phone's native stand-ins reach
 * their managed halves (see bridge.c). */
#ifndef STAND_IN_BRIDGE_H
#define STAND_IN_BRIDGE_H

void stand_in_register(const char *assembly_file, const char *name_space, const char *class_name, void *table);

/* Registers a file's table once, on first use: `table` is a static struct of function
 * pointers whose first member is null until Register has filled it. */
#define STAND_IN_TABLE(table, assembly_file, name_space, class_name) \
    (*(void **)&(table) ? &(table) : (stand_in_register(assembly_file, name_space, class_name, &(table)), &(table)))

#endif
