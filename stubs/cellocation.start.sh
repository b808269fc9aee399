#!/bin/bash
# Starts the cell/Wi-Fi location lookup stand-in (stubs/cellocation.py) on 127.0.0.1:8093 in the background,
# unless something already answers there. Log: <repo>/.run/cellocation/cellocation.log
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run/cellocation"
mkdir -p "$RUN"
PORT=8093
up() { python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1',$PORT)))"; }
up && exit 0
setsid python3 "$DIR/cellocation.py" "$PORT" </dev/null >>"$RUN/cellocation.log" 2>&1 &
echo $! >"$RUN/cellocation.pid"
for i in $(seq 20); do up && exit 0; sleep 0.2; done
echo "cellocation stand-in did not start, see $RUN/cellocation.log" >&2
exit 1
