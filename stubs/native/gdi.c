/* Stands in for the phone's GDI in coredll.dll (and mh1.dll's DrawRectangleXOR): device contexts,
 * bitmaps, pens and brushes. The drawing is done with System.Drawing by the managed half,
 * Device.Native.Gdi, on the Graphics behind each handle. */
#include <stdint.h>
#include "bridge.h"

static struct
{
    void *(*GetDC)(void *hwnd);
    int (*ReleaseDC)(void *hwnd, void *hdc);
    void *(*CreateCompatibleDC)(void *hdc);
    void *(*CreateCompatibleBitmap)(void *hdc, int width, int height);
    void *(*SelectObject)(void *hdc, void *object);
    int (*DeleteObject)(void *object);
    int (*DeleteDC)(void *hdc);
    int (*BitBlt)(void *hdc, int x, int y, int width, int height, void *src, int x_src, int y_src, unsigned rop);
    int (*AlphaBlend)(void *hdc, int x, int y, int width, int height, void *src, int x_src, int y_src,
        int width_src, int height_src, uint32_t blend);
    int (*GradientFill)(void *hdc, void *vertices, unsigned vertex_count, void *mesh, unsigned mesh_count, unsigned mode);
    int (*DrawFocusRect)(void *hdc, void *rect);
    void *(*CreatePen)(int style, int width, unsigned color);
    void *(*CreateSolidBrush)(unsigned color);
    int (*RoundRect)(void *hdc, int left, int top, int right, int bottom, int width, int height);
    int (*MoveToEx)(void *hdc, int x, int y, void *previous);
    int (*LineTo)(void *hdc, int x, int y);
    int (*SetBkColor)(void *hdc, int color);
    int (*SetTextColor)(void *hdc, int color);
    void (*DrawRectangleXOR)(void *hdc, int left, int top, int right, int bottom);
} gdi;

#define G STAND_IN_TABLE(gdi, "Device.dll", "Device.Native", "Gdi")

void *GetDC(void *hwnd) { return G->GetDC(hwnd); }

int ReleaseDC(void *hwnd, void *hdc) { return G->ReleaseDC(hwnd, hdc); }

void *CreateCompatibleDC(void *hdc) { return G->CreateCompatibleDC(hdc); }

void *CreateCompatibleBitmap(void *hdc, int width, int height) { return G->CreateCompatibleBitmap(hdc, width, height); }

void *SelectObject(void *hdc, void *object) { return G->SelectObject(hdc, object); }

int DeleteObject(void *object) { return G->DeleteObject(object); }

int DeleteDC(void *hdc) { return G->DeleteDC(hdc); }

int BitBlt(void *hdc, int x, int y, int width, int height, void *src, int x_src, int y_src, unsigned rop)
{
    return G->BitBlt(hdc, x, y, width, height, src, x_src, y_src, rop);
}

/* blend is a BLENDFUNCTION, four bytes passed by value: BlendOp, BlendFlags,
 * SourceConstantAlpha, AlphaFormat. */
int AlphaBlend(void *hdc, int x, int y, int width, int height, void *src, int x_src, int y_src,
    int width_src, int height_src, uint32_t blend)
{
    return G->AlphaBlend(hdc, x, y, width, height, src, x_src, y_src, width_src, height_src, blend);
}

int GradientFill(void *hdc, void *vertices, unsigned vertex_count, void *mesh, unsigned mesh_count, unsigned mode)
{
    return G->GradientFill(hdc, vertices, vertex_count, mesh, mesh_count, mode);
}

int DrawFocusRect(void *hdc, void *rect) { return G->DrawFocusRect(hdc, rect); }

void *CreatePen(int style, int width, unsigned color) { return G->CreatePen(style, width, color); }

/* The program declares it returning a handle and, elsewhere, an int: the handles stay small. */
void *CreateSolidBrush(unsigned color) { return G->CreateSolidBrush(color); }

int RoundRect(void *hdc, int left, int top, int right, int bottom, int width, int height)
{
    return G->RoundRect(hdc, left, top, right, bottom, width, height);
}

int MoveToEx(void *hdc, int x, int y, void *previous) { return G->MoveToEx(hdc, x, y, previous); }

int LineTo(void *hdc, int x, int y) { return G->LineTo(hdc, x, y); }

int SetBkColor(void *hdc, int color) { return G->SetBkColor(hdc, color); }

int SetTextColor(void *hdc, int color) { return G->SetTextColor(hdc, color); }

void DrawRectangleXOR(void *hdc, int left, int top, int right, int bottom) { G->DrawRectangleXOR(hdc, left, top, right, bottom); }
