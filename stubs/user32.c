/*
 * Stand-in for the Windows shell's notification area as EaiPortServer sees it through user32.dll;
 * it is not Windows. Four windows make the chain Shell_TrayWnd > TrayNotifyWnd > SysPager >
 * ToolbarWindow32, and the toolbar, owned by this process, holds a few buttons, one of them with
 * an empty text. Mono finds this library for user32.dll through LD_LIBRARY_PATH.
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

enum { TB_GETBUTTON = 0x0417, TB_GETBUTTONTEXTW = 0x0400 + 75, TBSTATE_ENABLED = 0x04 };

struct window {
    intptr_t handle, parent;
    const char *class_name;
};

static const struct window windows[] = {
    { 0x10, 0, "Shell_TrayWnd" },
    { 0x20, 0x10, "TrayNotifyWnd" },
    { 0x30, 0x20, "SysPager" },
    { 0x40, 0x30, "ToolbarWindow32" }
};
enum { WINDOWS = sizeof windows / sizeof windows[0], TOOLBAR = 0x40 };

struct button {
    int32_t command;
    const char *text;
};

static const struct button buttons[] = { { 101, "EAI port server" }, { 102, "" }, { 103, "Volume" } };
enum { BUTTONS = sizeof buttons / sizeof buttons[0] };

/* TBBUTTON as EaiPortServer reads it: 20 bytes, packed. */
struct __attribute__((packed)) tbbutton {
    int32_t iBitmap, idCommand;
    uint8_t fsState, fsStyle, bReserved0, bReserved1;
    int32_t dwData, iString;
};

static intptr_t find_window(intptr_t parent, const char *class_name)
{
    int i;
    for (i = 0; class_name && i < WINDOWS; i++)
        if (windows[i].parent == parent && !strcmp(windows[i].class_name, class_name))
            return windows[i].handle;
    return 0;
}

intptr_t FindWindow(const char *class_name, const char *window_name)
{
    return find_window(0, class_name);
}

intptr_t FindWindowEx(intptr_t parent, intptr_t child_after, const char *class_name, const char *window_name)
{
    return find_window(parent, class_name);
}

uint32_t GetWindowThreadProcessId(intptr_t window, uint32_t *process_id)
{
    int i;
    for (i = 0; i < WINDOWS; i++)
        if (windows[i].handle == window) {
            *process_id = (uint32_t)getpid();
            return (uint32_t)getpid();
        }
    *process_id = 0;
    return 0;
}

intptr_t SendMessage(intptr_t window, int message, intptr_t w_param, intptr_t l_param)
{
    struct tbbutton button = { 0 };
    int32_t i, c, length;

    if (window != TOOLBAR)
        return 0;
    if (message == TB_GETBUTTON) {
        if (w_param < 0 || w_param >= BUTTONS)
            return 0;
        button.iBitmap = button.iString = (int32_t)w_param;
        button.idCommand = buttons[w_param].command;
        button.fsState = TBSTATE_ENABLED;
        memcpy((void *)l_param, &button, sizeof button);
        return 1;
    }
    if (message == TB_GETBUTTONTEXTW) {
        for (i = 0; i < BUTTONS && buttons[i].command != w_param; i++)
            ;
        if (i == BUTTONS)
            return -1;
        length = (int32_t)strlen(buttons[i].text);
        for (c = 0; c <= length; c++)
            ((uint16_t *)l_param)[c] = (uint8_t)buttons[i].text[c];
        return length;
    }
    return 0;
}
