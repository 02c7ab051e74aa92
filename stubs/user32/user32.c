/* Stand-in for Windows' user32.dll under Mono, built into bin/ as libuser32.so, which Mono loads
   before its own user32 (whose SendMessage only prints). SendMessage hands each message to the
   function that the host, playing Windows, registered; the caret calls succeed and do nothing. */
#include <stdint.h>

typedef intptr_t (*deliver_t)(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam);

static deliver_t deliver;

void RegisterSendMessage(deliver_t function) { deliver = function; }

int SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    return deliver ? (int)deliver(hwnd, msg, wparam, lparam) : 0;
}

int CreateCaret(intptr_t hwnd, intptr_t bitmap, int width, int height) { return 1; }
int SetCaretPos(int x, int y) { return 1; }
int ShowCaret(intptr_t hwnd) { return 1; }
int HideCaret(intptr_t hwnd) { return 1; }
int DestroyCaret(void) { return 1; }
