#!/bin/bash
# Starts the chat archive stand-in (stubs/archive.py) on 127.0.0.1:8091 in the background,
# unless something already answers there. Log: <repo>/.run/archive/archive.log
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run/archive"
mkdir -p "$RUN"
PORT=8091
up() { python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1',$PORT)))"; }
up && exit 0
setsid python3 "$DIR/archive.py" "$PORT" </dev/null >>"$RUN/archive.log" 2>&1 &
echo $! >"$RUN/archive.pid"
for i in $(seq 20); do up && exit 0; sleep 0.2; done
echo "archive stand-in did not start, see $RUN/archive.log" >&2
exit 1
