#!/usr/bin/env bash
# Starts the stand-in board (Board/Board.cs) for the configuration programs: builds the pty
# preload library and the board when needed, links a pty pair with socat and runs the board on
# its device side until stopped (Ctrl+C or SIGTERM stops socat and the board).
#
#   bash stubs/start-board.sh [--port /dev/ttyUSB9] [--fw 10:11:12:19] [--config 1] [more board options]
#
# The programs open --port (default /dev/ttyUSB9, which Mono's SerialPort.GetPortNames lists);
# they need LD_PRELOAD of the library whose path this script prints first.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$(dirname "$here")"

port=/dev/ttyUSB9
if [ "${1:-}" = "--port" ]; then
    port=$2
    shift 2
fi
device="/tmp/board-$(basename "$port")"

echo "LD_PRELOAD=$(bash "$here/build-preload.sh")" >&2

exe="$here/Board/bin/Debug/net48/Board.exe"
# Rebuilt when a source of the board or of a project it references is newer than the program.
if [ ! -f "$exe" ] || [ -n "$(find "$here/Board" "$root/comlanmenotelvoniaIO" "$root/comlanmenotelvoniaPresenters" \
        \( -name bin -o -name obj \) -prune -o \( -name '*.cs' -o -name '*.csproj' \) -newer "$exe" -print -quit)" ]; then
    dotnet build "$here/Board/Board.csproj" -nologo -v q >&2
    touch "$exe"
fi

rm -f "$port" "$device"
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$device" &
socat_pid=$!
trap 'kill $socat_pid ${board_pid:-} 2>/dev/null; wait; rm -f "$port" "$device"' EXIT
trap 'exit 143' TERM INT
while [ ! -e "$port" ] || [ ! -e "$device" ]; do
    kill -0 "$socat_pid"
    sleep 0.1
done

mono "$exe" "$device" "$@" &
board_pid=$!
wait "$board_pid"
