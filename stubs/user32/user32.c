/* Stand-in for the Windows user32 calls the add-in makes (its mouse hook, SendMessage, PostMessage,
   mouse_event), built with `gcc -shared -fPIC -o libuser32.so user32.c`; Mono loads it for "user32.dll".
   The names are exported as declared: with CharSet.Auto Mono looks the plain name up first. */
#include <stdint.h>

/* RiskAMPTools.HookProc */
typedef int (*HookProc)(int nCode, intptr_t wParam, intptr_t lParam);

/* RiskAMPTools.MouseHookStruct: POINT pt; int hwnd; int wHitTestCode; int dwExtraInfo */
struct MouseHookStruct { int x, y, hwnd, wHitTestCode, dwExtraInfo; };

static HookProc hookProc;
static int hookHandle;
static int lastHandle;

/* Keeps the procedure (one hook at a time) and returns a non-zero handle. */
int SetWindowsHookEx(int idHook, HookProc lpfn, void *hInstance, int threadId)
{
    hookProc = lpfn;
    hookHandle = ++lastHandle;
    return hookHandle;
}

int UnhookWindowsHookEx(int hHook)
{
    if (hHook == 0 || hHook != hookHandle)
        return 0;
    hookProc = 0;
    hookHandle = 0;
    return 1;
}

/* No other hook is installed: the message goes on unchanged. */
int CallNextHookEx(int hHook, int nCode, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

int SendMessage(void *hWnd, int wMsg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

int PostMessage(void *hWnd, int wMsg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

void mouse_event(uint32_t dwFlags, uint32_t dx, uint32_t dy, uint32_t dwData, uintptr_t dwExtraInfo)
{
}

/* The operating system's part, called by the host: delivers a mouse message (0x204 right button
   down, 0x205 up) to the kept hook procedure with HC_ACTION and returns its answer; 0 with no hook. */
int DeliverMouseMessage(int wMsg, int x, int y, int hwnd, int wHitTestCode, int dwExtraInfo)
{
    struct MouseHookStruct s = { x, y, hwnd, wHitTestCode, dwExtraInfo };
    if (hookProc == 0)
        return 0;
    return hookProc(0, wMsg, (intptr_t)&s);
}
