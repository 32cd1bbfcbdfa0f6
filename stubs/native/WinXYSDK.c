/* Stands in for the native part of the maker's meeting SDK (WinXYSDK.dll): only the crash handler the program imports. */
#include <windows.h>
#include <dbghelp.h>
#include <wchar.h>

static wchar_t dump_dir[MAX_PATH];

/* Writes a minidump of the crashing process into the folder given to setup_crash_handler, then lets the crash go on. */
static LONG WINAPI write_dump(EXCEPTION_POINTERS *info)
{
    wchar_t path[MAX_PATH + 64];
    SYSTEMTIME now;
    MINIDUMP_EXCEPTION_INFORMATION exception;
    HANDLE file;

    GetLocalTime(&now);
    _snwprintf(path, sizeof(path) / sizeof(path[0]), L"%ls\\crash_%04u%02u%02u_%02u%02u%02u_%lu.dmp", dump_dir,
               now.wYear, now.wMonth, now.wDay, now.wHour, now.wMinute, now.wSecond, GetCurrentProcessId());
    path[sizeof(path) / sizeof(path[0]) - 1] = L'\0';
    file = CreateFileW(path, GENERIC_WRITE, 0, NULL, CREATE_ALWAYS, FILE_ATTRIBUTE_NORMAL, NULL);
    if (file != INVALID_HANDLE_VALUE) {
        exception.ThreadId = GetCurrentThreadId();
        exception.ExceptionPointers = info;
        exception.ClientPointers = FALSE;
        MiniDumpWriteDump(GetCurrentProcess(), GetCurrentProcessId(), file, MiniDumpNormal, &exception, NULL, NULL);
        CloseHandle(file);
    }
    return EXCEPTION_CONTINUE_SEARCH;
}

__declspec(dllexport) void __cdecl setup_crash_handler(const wchar_t *appPath)
{
    wcsncpy(dump_dir, appPath ? appPath : L".", MAX_PATH - 1);
    dump_dir[MAX_PATH - 1] = L'\0';
    SetUnhandledExceptionFilter(write_dump);
}
