/*
 * Stand-in for DisableIPv6.dll, the native library that DisableAndEnableIPv6 (003_v6) writes out of its
 * resources (RsrIPv6) and calls. The original is outside code that can't be had. This one does the same
 * work through PowerShell's NetAdapter module: it unbinds, or binds again, the IPv6 component (ms_tcpip6)
 * of the network card whose device instance ID (DeviceInstanceID in the registry) it is given.
 * Both exports return 0 when the card's binding was changed, and non-zero otherwise.
 * Built by build.sh into DisableIPv6_x64.dll and DisableIPv6_x32.dll.
 */
#include <windows.h>
#include <wchar.h>

static int SetIPv6Binding(const wchar_t *verb, const wchar_t *name, int length)
{
    wchar_t id[512];
    wchar_t command[2048];
    STARTUPINFOW startup;
    PROCESS_INFORMATION process;
    DWORD code = 1;
    int i, n = 0;

    if (name == NULL || length <= 0 || length >= 256)
        return -1;

    /* quote for PowerShell: ' becomes '' */
    for (i = 0; i < length; i++)
    {
        if (name[i] == L'\'')
            id[n++] = L'\'';
        id[n++] = name[i];
    }
    id[n] = 0;

    swprintf(command, 2048,
        L"powershell.exe -NoProfile -NonInteractive -Command \""
        L"$a = Get-NetAdapter -IncludeHidden | Where-Object { $_.PnPDeviceID -eq '%ls' } | Select-Object -First 1; "
        L"if (-not $a) { exit 2 }; "
        L"%ls-NetAdapterBinding -Name $a.Name -ComponentID ms_tcpip6 -IncludeHidden -ErrorAction Stop\"",
        id, verb);

    ZeroMemory(&startup, sizeof(startup));
    startup.cb = sizeof(startup);
    if (!CreateProcessW(NULL, command, NULL, NULL, FALSE, CREATE_NO_WINDOW, NULL, NULL, &startup, &process))
        return -1;

    WaitForSingleObject(process.hProcess, 30000);
    if (!GetExitCodeProcess(process.hProcess, &code) || code == STILL_ACTIVE)
        code = 1;
    CloseHandle(process.hThread);
    CloseHandle(process.hProcess);
    return (int)code;
}

__declspec(dllexport) int __stdcall DisableOfNetworkCardName(const wchar_t *pstrName, int strlength)
{
    return SetIPv6Binding(L"Disable", pstrName, strlength);
}

__declspec(dllexport) int __stdcall EnableOfNetworkCardName(const wchar_t *pstrName, int strlength)
{
    return SetIPv6Binding(L"Enable", pstrName, strlength);
}
