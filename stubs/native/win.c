/* Stands in for the phone's window functions in coredll.dll. Windows are the Windows Forms
 * controls behind the handles; the work is done by the managed half, Device.Native.Windows. */
#include <stdint.h>
#include "bridge.h"

typedef int (*wndproc_fn)(void *hwnd, unsigned msg, unsigned wparam, int lparam);

static struct
{
    void *(*CreateWindowEx)(int ex_style, const void *class_name, const void *window_name, int style,
        int x, int y, int width, int height, void *parent, void *menu, void *instance, void *param);
    int (*DestroyWindow)(void *hwnd);
    intptr_t (*SendMessage)(void *hwnd, int msg, intptr_t wparam, intptr_t lparam);
    int (*ShowWindow)(void *hwnd, int cmd);
    int (*SetWindowPos)(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned flags);
    int (*GetWindowTextLength)(void *hwnd);
    int (*GetWindowText)(void *hwnd, void *buffer, int max_count);
    int (*SetWindowText)(void *hwnd, const void *text);
    void *(*SetFocus)(void *hwnd);
    void *(*GetFocus)(void);
    int (*SetForegroundWindow)(void *hwnd);
    void *(*GetForegroundWindow)(void);
    unsigned (*GetWindowThreadProcessId)(void *hwnd, unsigned *process_id);
    void *(*SetWindowLong)(void *hwnd, int index, void *new_long);
    void (*keybd_event)(unsigned char vk, unsigned char scan, unsigned flags, uintptr_t extra);
} windows;

#define W STAND_IN_TABLE(windows, "Device.dll", "Device.Native", "Windows")

void *CreateWindowEx(int ex_style, const void *class_name, const void *window_name, int style,
    int x, int y, int width, int height, void *parent, void *menu, void *instance, void *param)
{
    return W->CreateWindowEx(ex_style, class_name, window_name, style, x, y, width, height, parent, menu, instance, param);
}

int DestroyWindow(void *hwnd) { return W->DestroyWindow(hwnd); }

/* wparam and lparam are pointer-sized; the managed half reads them as the message defines. */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return W->SendMessage(hwnd, msg, wparam, lparam); }

int ShowWindow(void *hwnd, int cmd) { return W->ShowWindow(hwnd, cmd); }

int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned flags)
{
    return W->SetWindowPos(hwnd, after, x, y, cx, cy, flags);
}

int GetWindowTextLength(void *hwnd) { return W->GetWindowTextLength(hwnd); }

int GetWindowText(void *hwnd, void *buffer, int max_count) { return W->GetWindowText(hwnd, buffer, max_count); }

int SetWindowText(void *hwnd, const void *text) { return W->SetWindowText(hwnd, text); }

void *SetFocus(void *hwnd) { return W->SetFocus(hwnd); }

void *GetFocus(void) { return W->GetFocus(); }

int SetForegroundWindow(void *hwnd) { return W->SetForegroundWindow(hwnd); }

void *GetForegroundWindow(void) { return W->GetForegroundWindow(); }

unsigned GetWindowThreadProcessId(void *hwnd, unsigned *process_id) { return W->GetWindowThreadProcessId(hwnd, process_id); }

/* With GWL_WNDPROC, new_long is a window procedure and the previous one is returned. */
void *SetWindowLong(void *hwnd, int index, void *new_long) { return W->SetWindowLong(hwnd, index, new_long); }

void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, uintptr_t extra) { W->keybd_event(vk, scan, flags, extra); }

/* Calls a window procedure: one the program set, or the stand-in's default one, which is how
 * the managed half hands a message to the procedure a window has now. */
int CallWindowProc(wndproc_fn proc, void *hwnd, unsigned msg, unsigned wparam, int lparam)
{
    return proc(hwnd, msg, wparam, lparam);
}
