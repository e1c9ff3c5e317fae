/*
 * Stand-in for Windows' user32.dll, built to libuser32.so so that Mono finds it for the SDK's
 * DllImport("user32.dll"). Only the calls the SDK makes here, with plain answers: it knows no
 * windows, so EnumWindows enumerates none.
 */
#include <stdint.h>

typedef int (*EnumWindowsProc)(intptr_t hWnd, intptr_t lParam);

int SetWindowLong(intptr_t hWnd, int nIndex, int dwNewLong)
{
    return 0;
}

int SetForegroundWindow(intptr_t hWnd)
{
    return hWnd != 0;
}

intptr_t SetActiveWindow(intptr_t hWnd)
{
    return 0;
}

intptr_t GetActiveWindow(void)
{
    return 0;
}

int EnumWindows(EnumWindowsProc enumProc, intptr_t lParam)
{
    return 1;
}
