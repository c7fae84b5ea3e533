/*
 * Stand-in for the parts of Windows' user32.dll and shell32.dll that the program calls, so that
 * its P/Invoke calls run under Mono. Mapped by the dllmap entries in src/App.config.
 * No file holds icons here, so ExtractIconEx finds none; the other calls succeed.
 */
#include <stdint.h>

int ExtractIconEx(const void *file, int index, void **large, void **small, unsigned count) { return 0; }
int DestroyIcon(void *icon) { return 1; }
int SendNotifyMessage(void *window, unsigned message, uintptr_t wparam, intptr_t lparam) { return 1; }
int IsIconic(void *window) { return 0; }
int ShowWindowAsync(void *window, int show) { return 1; }
int SetForegroundWindow(void *window) { return 1; }
