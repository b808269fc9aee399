#!/bin/bash
# Starts the static-map picture stand-in (stubs/mapimage.py) on 127.0.0.1:8092 in the background,
# unless something already answers there. Log: <repo>/.run/mapimage/mapimage.log
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run/mapimage"
mkdir -p "$RUN"
PORT=8092
up() { python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1',$PORT)))"; }
up && exit 0
setsid python3 "$DIR/mapimage.py" "$PORT" </dev/null >>"$RUN/mapimage.log" 2>&1 &
echo $! >"$RUN/mapimage.pid"
for i in $(seq 20); do up && exit 0; sleep 0.2; done
echo "mapimage stand-in did not start, see $RUN/mapimage.log" >&2
exit 1
