#!/bin/sh
# Starts the remote-module stand-in (the device: the remote module and its probe) in the
# background, building it and the LD_PRELOAD library first if needed, and prints the port path.
# Its process id goes to "<path>.pid" (stop it with: kill $(cat <path>.pid)).
# Arguments go to the device: [-p path] [-t probe type 0-4] [-s serial] [-m model] [-f firmware].
# Programs then open that path as their COM port, run as:
#   LD_PRELOAD=<this folder>/libptymodem.so MONO_IOMAP=all mono <program>.exe
set -e
dir=$(cd "$(dirname "$0")" && pwd)
make -s -C "$dir"
path=/tmp/remote-module
prev=
for a in "$@"; do [ "$prev" = -p ] && path=$a; prev=$a; done
rm -f "$path"
nohup "$dir/remote-module" "$@" >/dev/null 2>&1 &
pid=$!
echo $pid > "$path.pid"
while [ ! -e "$path" ]; do kill -0 $pid 2>/dev/null || exit 1; sleep 0.1; done
echo "$path"
