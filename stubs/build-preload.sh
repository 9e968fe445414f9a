#!/usr/bin/env bash
# Builds the pty modem-control stand-in (pty-ioctl.c) when it is missing or older than its
# source, and prints the library's path for LD_PRELOAD.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
lib="$here/bin/libptyioctl.so"

if [ ! -f "$lib" ] || [ "$here/pty-ioctl.c" -nt "$lib" ]; then
    mkdir -p "$here/bin"
    gcc -shared -fPIC -O2 -o "$lib" "$here/pty-ioctl.c" -ldl
fi
echo "$lib"
