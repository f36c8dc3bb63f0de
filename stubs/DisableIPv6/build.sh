#!/usr/bin/env bash
# Builds the DisableIPv6.dll stand-in for 64-bit and 32-bit Windows (Debian: gcc-mingw-w64-x86-64-win32, gcc-mingw-w64-i686-win32).
set -eu
cd "$(dirname "$0")"
x86_64-w64-mingw32-gcc -O2 -s -shared -Wl,--kill-at -o DisableIPv6_x64.dll DisableIPv6.c
i686-w64-mingw32-gcc -O2 -s -shared -Wl,--kill-at -static-libgcc -o DisableIPv6_x32.dll DisableIPv6.c
