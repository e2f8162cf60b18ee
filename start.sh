#!/bin/bash
# Starts the taxi driver's client with the stand-ins of stubs/: builds DraroDor.exe, starts the stand-in
# dispatch server (stubs/DispatchServer, its console stays on this terminal for the operator's commands)
# and the stand-in GPS receiver (stubs/gps, given to the client as COM4), writes 127.0.0.1 and the port
# into the client's settings file when it holds no server address (and COM4 when it names no GPS port),
# and runs DraroDor.exe with mono (MONO_IOMAP=all) on the current display, or in xvfb-run without one.
# The stand-ins stop when the client ends.   Usage: ./start.sh [PORT]   (server port, 4020 by default)
cd "$(dirname "$0")"
port=${1:-4020}
run=$(mktemp -d)
pids=()
cleanup() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null; done; rm -rf "$run"; }
trap cleanup EXIT
export MONO_IOMAP=all

dotnet build DraroDor.csproj -nologo -v q || exit 2
exe=$(ls bin/*/net48/DraroDor.exe 2>/dev/null | head -1)
[ -n "$exe" ] || { echo "DraroDor.exe not built" >&2; exit 2; }
settings=$(dirname "$exe")/Data/Settings.xml

# The dispatch server reads the operator's commands from this terminal (fd 3 keeps it for the
# background job).
exec 3<&0
if [ -f stubs/DispatchServer/DispatchServer.csproj ]; then
    dotnet build stubs/DispatchServer/DispatchServer.csproj -nologo -v q || exit 2
    server=$(ls stubs/DispatchServer/bin/*/net48/DispatchServer.exe | head -1)
    mono "$server" "$port" <&3 &
    pids+=($!)
    for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
fi

gps=no
if gcc -O2 -o "$run/gps-receiver" stubs/gps/gps-receiver.c -lm; then
    "$run/gps-receiver" stubs/gps/route.txt > "$run/gps.out" &
    pids+=($!)
    for i in $(seq 50); do [ -s "$run/gps.out" ] && break; sleep 0.1; done
    export COM4=$(head -1 "$run/gps.out")
    [ -n "$COM4" ] && gps=yes
fi

# Settings: add what the file lacks, keep what it has.
mkdir -p "$(dirname "$settings")"
[ -f "$settings" ] || printf '<?xml version="1.0" encoding="utf-8"?>\n<configuration>\n  <appSettings>\n  </appSettings>\n</configuration>\n' > "$settings"
add_setting() {
    grep -q "key=\"$1\"" "$settings" || sed -i "s|</appSettings>|  <add key=\"$1\" value=\"$2\" />\n  </appSettings>|" "$settings"
}
if ! grep -q 'key="ServerIpAddress" value="[^"]' "$settings"; then
    sed -i '/key="ServerIpAddress"/d; /key="ServerPortNumber"/d' "$settings"
    add_setting ServerIpAddress 127.0.0.1
    add_setting ServerPortNumber "$port"
elif grep -q 'key="ServerIpAddress" value="127.0.0.1"' "$settings"; then
    # The stand-in's address: its port follows the one given here.
    sed -i '/key="ServerPortNumber"/d' "$settings"
    add_setting ServerPortNumber "$port"
fi
if [ $gps = yes ] && ! grep -q 'key="GPSComPort" value="[^"]' "$settings"; then
    sed -i '/key="GPSComPort"/d; /key="GPSBaudRate"/d' "$settings"
    add_setting GPSComPort COM4
    add_setting GPSBaudRate 4800
fi

if [ -n "$DISPLAY" ]; then
    mono "$exe" < /dev/null
else
    xvfb-run -a -s "-screen 0 480x640x24" mono "$exe" < /dev/null
fi
