/*
 * Stand-in for the project manager (SPM) host program and the Win32 calls that reach it.
 *
 * Not the real program: a plain native library with just the user32/kernel32 functions that
 * src/Utils/Saia.SPM.cs calls, so that registration and error reports run under Mono. The build
 * places it beside CalmeVo.exe as libspm.so, and src/App.config maps the imports of
 * src/Utils/Win32Class.cs to it, whatever their spelling.
 *
 * - a global atom table (add with reference count, look up by number, delete);
 * - RegisterWindowMessage: one number per message name;
 * - FindWindow: the manager's window, class "Saia52:SpmWClass", is always there;
 * - "Saia52.FilePartOfDevice": non-zero when the device file exists;
 * - "Saia52.AddOrDeleteFile": prints the file, the device and the flags, and answers non-zero
 *   when the device file exists;
 * - WM_COPYDATA: prints the message with its kind, as the manager's message window would, taking
 *   cbData bytes of it as the copy between processes does.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define ATOM_FIRST 0xC000
#define ATOM_COUNT 0x4000
#define SPM_WINDOW ((uintptr_t)0x5350)
#define SPM_MESSAGE_KIND 0xAAAA0000u

typedef struct
{
    uintptr_t dwData;
    uint32_t cbData;
    const char *lpData;
} COPYDATASTRUCT;

typedef struct
{
    char *name;
    int refs;
} Atom;

static Atom atoms[ATOM_COUNT];
static char *messages[ATOM_COUNT];

static Atom *find_atom(uint16_t atom)
{
    if (atom < ATOM_FIRST || atoms[atom - ATOM_FIRST].name == NULL)
        return NULL;
    return &atoms[atom - ATOM_FIRST];
}

uint16_t GlobalAddAtom(const char *name)
{
    int i, free_slot = -1;
    for (i = 0; i < ATOM_COUNT; i++)
    {
        if (atoms[i].name != NULL && strcasecmp(atoms[i].name, name) == 0)
        {
            atoms[i].refs++;
            return (uint16_t)(ATOM_FIRST + i);
        }
        if (atoms[i].name == NULL && free_slot < 0)
            free_slot = i;
    }
    if (free_slot < 0)
        return 0;
    atoms[free_slot].name = strdup(name);
    atoms[free_slot].refs = 1;
    return (uint16_t)(ATOM_FIRST + free_slot);
}

uint32_t GlobalGetAtomName(uint16_t atom, char *buffer, int size)
{
    Atom *entry = find_atom(atom);
    if (entry == NULL || size <= 0)
        return 0;
    snprintf(buffer, (size_t)size, "%s", entry->name);
    return (uint32_t)strlen(buffer);
}

uint16_t GlobalDeleteAtom(uint16_t atom)
{
    Atom *entry = find_atom(atom);
    if (entry != NULL && --entry->refs == 0)
    {
        free(entry->name);
        entry->name = NULL;
    }
    return 0;
}

uint32_t RegisterWindowMessage(const char *name)
{
    int i;
    for (i = 0; i < ATOM_COUNT; i++)
    {
        if (messages[i] == NULL)
            messages[i] = strdup(name);
        if (strcasecmp(messages[i], name) == 0)
            return ATOM_FIRST + i;
    }
    return 0;
}

uintptr_t FindWindow(const char *class_name, const char *window_name)
{
    (void)window_name;
    return class_name != NULL && strcmp(class_name, "Saia52:SpmWClass") == 0 ? SPM_WINDOW : 0;
}

/* Takes the name of an atom that the sender handed over, and frees the atom as the receiver. */
static const char *take_atom(uint16_t atom, char *buffer, int size)
{
    if (GlobalGetAtomName(atom, buffer, size) == 0)
        buffer[0] = '\0';
    GlobalDeleteAtom(atom);
    return buffer;
}

static int exists(const char *path)
{
    return path[0] != '\0' && access(path, F_OK) == 0;
}

uintptr_t SendMessage(uintptr_t window, uint32_t message, uintptr_t wparam, uintptr_t lparam)
{
    char file[1024], device[1024];

    if (window != SPM_WINDOW)
        return 0;

    if (message == WM_COPYDATA)
    {
        const COPYDATASTRUCT *data = (const COPYDATASTRUCT *)lparam;
        static const char *kinds[] = { "message", "warning", "error" };
        uint32_t kind = data->dwData - SPM_MESSAGE_KIND;
        const char *text = data->lpData != NULL ? data->lpData : "";
        size_t length = strnlen(text, data->cbData);
        printf("SPM %s: %.*s%s", kind < 3 ? kinds[kind] : "message", (int)length, text,
               length > 0 && text[length - 1] == '\n' ? "" : "\n");
        fflush(stdout);
        return 1;
    }

    if (message == RegisterWindowMessage("Saia52.FilePartOfDevice"))
    {
        GlobalDeleteAtom((uint16_t)wparam);
        return exists(take_atom((uint16_t)(lparam >> 16), device, sizeof device));
    }

    if (message == RegisterWindowMessage("Saia52.AddOrDeleteFile"))
    {
        take_atom((uint16_t)lparam, device, sizeof device);
        take_atom((uint16_t)(lparam >> 16), file, sizeof file);
        printf("SPM: add <%s> to device <%s> (%s%s)\n", file, device,
               (wparam & 2) ? "copy" : "link", (wparam & 4) ? ", symbol" : "");
        fflush(stdout);
        return exists(device);
    }

    return 0;
}
